/*
 * Registers three option classes bound to the GTM, Server and OpenIdConnect configuration sections
 * so they can be injected through the options pattern.
 */
using Discovery.BusinessLogic.Options;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Discovery.Client.Extensions;

public static class ServiceCollectionExtensions
{
    public static void AddDiscoveryOptions(this IServiceCollection services,
            IConfiguration configuration)
    {
        // Binding runs when the options are first resolved, not at registration.
        services.Configure<GtmSettings>(gtm => configuration.GetSection("GTM").Bind(gtm));
        
        services.Configure<ServerOptions>(server => configuration.GetSection("Server").Bind(server));
        
        services.Configure<OpenIdConnectOptions>(oidc => configuration.GetSection("OpenIdConnect").Bind(oidc));
    }
}
