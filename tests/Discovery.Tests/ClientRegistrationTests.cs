using Discovery.Client;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Discovery.Tests;

/// <summary>
/// The client's registrations (AddServices, AddViewModels, AddAuthorizationHandlers), joined as the
/// program joins them with the framework services of a bunit context: every service type they
/// register resolves, each view model and handler included, with scopes checked as the program
/// checks them in Development.
/// </summary>
public class ClientRegistrationTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    [Fact]
    public void Every_service_view_model_and_handler_the_client_registers_resolves()
    {
        var registered = new ServiceCollection().AddServices().AddViewModels().AddAuthorizationHandlers();
        using var ctx = new PortalTestContext(factory).AddPolicies(PortalTestContext.ShellPolicies);
        // As the program in Development: scopes checked, and the sign-in state scoped as AddOidcAuthentication registers it.
        ctx.Services.Options.ValidateScopes = true;
        var authenticationState = ctx.Services.Last(d => d.ServiceType == typeof(AuthenticationStateProvider));
        ctx.Services.Add(ServiceDescriptor.Scoped(typeof(AuthenticationStateProvider), sp => authenticationState.ImplementationInstance
            ?? authenticationState.ImplementationFactory?.Invoke(sp) ?? ActivatorUtilities.CreateInstance(sp, authenticationState.ImplementationType!)));

        using var scope = ctx.Services.CreateScope();
        var failures = new List<string>();
        foreach (var type in registered.Select(d => d.ServiceType).Where(t => !t.IsGenericTypeDefinition).Distinct())
        {
            try
            {
                var resolved = scope.ServiceProvider.GetServices(type).Select(s => s?.GetType()).ToList();
                var missing = registered.Where(d => d.ServiceType == type && !d.IsKeyedService)
                    .Select(d => d.ImplementationType ?? d.ImplementationInstance?.GetType())
                    .Where(t => t is not null && !resolved.Contains(t)).ToList();
                if (resolved.Count == 0 || resolved.Contains(null) || missing.Count > 0)
                {
                    failures.Add($"{type.FullName}: resolved [{string.Join(", ", resolved.Select(t => t?.Name))}], missing [{string.Join(", ", missing.Select(t => t!.Name))}]");
                }
            }
            catch (Exception e)
            {
                failures.Add($"{type.FullName}: {e.GetType().Name}: {e.Message}");
            }
        }

        Assert.True(failures.Count == 0, string.Join(Environment.NewLine, failures));
    }
}
