namespace Discovery.BusinessLogic.Services.CookieService;

/// <summary>
/// Contract for the cookie banner, shown through an event the layout subscribes to.
/// </summary>
public interface ICookieService
{
    /// <summary>
    /// Raised when the banner must be shown.
    /// </summary>
    event Func<Task> CookieShowEvent;
    
    /// <summary>
    /// Montrer le bandeau d'alerte cookie
    /// </summary>
    Task ShowModal();

    /// <summary>
    /// Fermer le bandeau d'alerte cookie
    /// </summary>
    void CloseModal();
}
