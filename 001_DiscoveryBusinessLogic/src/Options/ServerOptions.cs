namespace Discovery.BusinessLogic.Options;

/// <summary>
/// Options d'application serveur 
/// </summary>
public sealed class ServerOptions
{
    /// <summary>
    /// Chemin de base de l'application server
    /// </summary>
    public string Host { get; set; } = default!;
}
