using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;

namespace Discovery.Client.Helpers;

public static class TokenHelper
{
    private static IConfiguration? _configuration;
    
    public static void Setup(IConfiguration? configuration)
    {
        _configuration = configuration;
    }
    
    /// <summary>
    /// Returns the url where the RefreshToken information is saved
    /// </summary>
    /// <returns>An uri where the token should be parameterized, an empty string if the configuration is not valid</returns>
    [JSInvokable]
    public static string GetTokenKey()
    {
        if (_configuration is null)
        {
            return string.Empty;
        }
        
        // Matches the session-storage key format oidc.user:{authority}:{clientId}. A missing value
        // gives an empty segment, not a failure.
        return "oidc.user:" + _configuration["OpenIdConnect:Authority"] + ":" + _configuration["OpenIdConnect:ClientId"];
    }
}
