using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Configuration;

namespace Discovery.Client.Authentication
{
    /// <summary>
    /// Attaches the signed-in user's access token to the requests sent to the web API address
    /// read from "Server:Host".
    /// </summary>
    public class ServerAddressAuthorizationMessageHandler : AuthorizationMessageHandler
    {
        public ServerAddressAuthorizationMessageHandler(IAccessTokenProvider provider, NavigationManager navigation, IConfiguration configuration)
            : base(provider, navigation)
        {
            ConfigureHandler(authorizedUrls: new[] { configuration["Server:Host"] });
        }
    }
}
