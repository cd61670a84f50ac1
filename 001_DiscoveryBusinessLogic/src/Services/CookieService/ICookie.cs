namespace Discovery.BusinessLogic.Services.CookieService;

/// <summary>
/// Reads and writes the browser's cookies (document.cookie).
/// </summary>
public interface ICookie
{
    /// <summary>
    /// Writes the cookie for the whole site; it is kept for days days.
    /// </summary>
    Task SetValue(string key, string value, int days = 365);

    /// <summary>
    /// The cookie's value, or defaultValue when there is no such cookie.
    /// </summary>
    Task<string> GetValueAsync(string key, string defaultValue = "");
}
