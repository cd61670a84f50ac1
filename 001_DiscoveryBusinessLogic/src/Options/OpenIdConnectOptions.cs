namespace Discovery.BusinessLogic.Options;

/// <summary>
/// Options OpenID
/// </summary>
public class OpenIdConnectOptions
{
    /// <summary>
    /// URL de base pour Okta
    /// </summary>
    public string Authority { get; set; }

    /// <summary>
    /// Identifiant OKTA
    /// </summary>
    public string ClientId { get; set; }

    /// <summary>
    /// Type de réponse attendu d'Okta
    /// </summary>
    public string ResponseType { get; set; }

    /// <summary>
    /// Retourne la clé ce stockage du token dans la sessionStorage.
    /// </summary>
    /// <returns></returns>
    public string SessionStorageKey()
    {
        // Must match the key the OpenID client library uses in sessionStorage, so Authority and
        // ClientId must equal its settings exactly.
        return $"oidc.user:{Authority}:{ClientId}";
    }
}
