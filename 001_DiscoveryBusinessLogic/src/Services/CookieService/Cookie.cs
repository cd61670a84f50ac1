using Microsoft.JSInterop;

namespace Discovery.BusinessLogic.Services.CookieService;

/// <summary>
/// ICookie through the page's document.cookie. Names and values are URI-encoded.
/// </summary>
public class Cookie : ICookie
{
    private readonly IJSRuntime _jsRuntime;

    public Cookie(IJSRuntime jsRuntime)
    {
        _jsRuntime = jsRuntime;
    }

    public async Task SetValue(string key, string value, int days = 365)
    {
        var expires = DateTime.UtcNow.AddDays(days).ToString("R");
        var cookie = $"{Uri.EscapeDataString(key)}={Uri.EscapeDataString(value ?? string.Empty)}; expires={expires}; path=/; SameSite=Lax";

        // eval is a global function, so the assignment runs without a script of our own.
        await _jsRuntime.InvokeVoidAsync("eval", $"document.cookie = \"{cookie}\"");
    }

    public async Task<string> GetValueAsync(string key, string defaultValue = "")
    {
        var cookies = await _jsRuntime.InvokeAsync<string>("eval", "document.cookie");
        var name = Uri.EscapeDataString(key);

        foreach (var pair in (cookies ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var separator = pair.IndexOf('=');
            if (separator > 0 && pair[..separator] == name)
            {
                return Uri.UnescapeDataString(pair[(separator + 1)..]);
            }
        }

        return defaultValue;
    }
}
