namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Keeps redirection targets per page and key, so a page can find where to send the user back.
/// </summary>
public interface IRedirectUriService
{
    /// <summary>
    /// Ajoute une valeur de redirection à une page
    /// </summary>
    /// <param name="pageUri">l'uri de la page</param>
    /// <param name="key">la clé à attribuer</param>
    /// <param name="redirectionUri">la valeur de la redirection</param>
    void AddRedirection(string pageUri,string key,string redirectionUri);

    /// <summary>
    /// Tente de récupérer une valeur de redirection
    /// </summary>
    /// <param name="pageUri">l'uri de la page</param>
    /// <param name="key">la clé de la redirection</param>
    /// <param name="redirectionUri">out la valeur de la redirection</param>
    /// <returns>true si la clé existe, false sinon</returns>
    bool TryGetRedirection(string pageUri, string key, out string redirectionUri);
}
