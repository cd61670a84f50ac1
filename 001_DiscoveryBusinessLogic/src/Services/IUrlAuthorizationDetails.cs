namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Links a URL to the permissions allowed on it.
/// </summary>
public interface IUrlAuthorizationDetails
{
    /// <summary>
    /// Permet de récupèrer la liste des permissions autorisées à partir d'une URL contenue dans la liste
    /// </summary>
    /// <returns></returns>
    List<string> GetAuthorizations();

    /// <summary>
    /// Verifie si la page peut etre affiché
    /// </summary>
    public Func<object[], string> UrlDelegate { get; }
}
