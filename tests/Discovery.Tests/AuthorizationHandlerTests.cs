/*
 * Decides each access policy through a real IAuthorizationService in a small service container
 * built per check. The eleven named policies map to their requirements, all handlers are
 * registered, and the user state services are registered with the same lifetimes as the program's.
 * Allowed builds the container, lets a delegate from Kind or Saas write the tier into the
 * UserService singleton, marks tier loading as finished, and only then asks for the policy. Roles
 * reach the handlers as role claims on the principal, which is also what the fixed authentication
 * state returns.
 */
using System.Security.Claims;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.Authorization;
using Discovery.BusinessLogic.Services.Authorization.ClientPolicy;
using Discovery.BusinessLogic.Services.Authorization.RvdOrExpert;
using Discovery.BusinessLogic.Services.Authorization.SaasConsolePolicy;
using Discovery.BusinessLogic.Services.Authorization.SaasPolicy;
using Discovery.Dto.Enumerations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Privivan.Authentification.Dtos;
using Xunit;

namespace Discovery.Tests;

/// <summary>
/// The access policies, run through the authorization service with the handlers and the user state
/// registered as the program registers them (UserService singleton, TierService over it).
/// </summary>
public class AuthorizationHandlerTests
{
    /// <summary>
    /// Always returns the same principal that is passed to AuthorizeAsync, so handlers reading the
    /// authentication state see that same user.
    /// </summary>
    private sealed class FixedAuthenticationStateProvider(ClaimsPrincipal user) : AuthenticationStateProvider
    {
        public override Task<AuthenticationState> GetAuthenticationStateAsync() => Task.FromResult(new AuthenticationState(user));
    }

    /// <summary>
    /// Each role becomes a ClaimTypes.Role claim holding the enum name. The non-empty
    /// authentication type "test" makes the identity authenticated even with zero roles.
    /// </summary>
    private static ClaimsPrincipal Principal(params Profile[] roles)
        => new(new ClaimsIdentity(roles.Select(r => new Claim(ClaimTypes.Role, r.ToString())), "test"));

    /// <summary>Decides the named policy for a user with these roles and this tier state.</summary>
    private static async Task<bool> Allowed(string policy, Action<IUserService> tier, params Profile[] roles)
    {
        var user = Principal(roles);
        var services = new ServiceCollection();
        services.AddLogging();
        // AddAuthorizationCore registers the authorization service and the policies without any
        // ASP.NET Core middleware. A policy name missing here makes AuthorizeAsync throw instead
        // of returning false.
        services.AddAuthorizationCore(o =>
        {
            o.AddPolicy("ClientPolicy", p => p.Requirements.Add(new ClientAuthorizationRequirement()));
            o.AddPolicy("ProspectPolicy", p => p.Requirements.Add(new ProspectAuthorizationRequirement()));
            o.AddPolicy("ExpertPolicy", p => p.Requirements.Add(new ExpertAuthorizationRequirement()));
            o.AddPolicy("RvdPolicy", p => p.Requirements.Add(new RvdAuthorizationRequirement()));
            o.AddPolicy("RvdOrExpertPolicy", p => p.Requirements.Add(new RvdOrExpertAuthorizationRequirement()));
            o.AddPolicy("CheckTiersCanAccessSaasConsole", p => p.Requirements.Add(new SaasConsoleAuthorizationRequirement()));
            o.AddPolicy("CheckTiersIsSaasAutonomousOrMixteClient", p => p.Requirements.Add(new AutonomousOrMixteSaasClientCheckAuthorizationRequirement()));
            o.AddPolicy("CheckTiersIsSaasAdministratedOrMixteClient", p => p.Requirements.Add(new AdministratedOrMixteSaasClientAuthorizationRequirement()));
            o.AddPolicy("CheckUserIsAdmin", p => p.Requirements.Add(new AdminCheckAuthorizationRequirement()));
            o.AddPolicy("IsAccounting", p => p.Requirements.Add(new IsAccountingAuthorizationRequirement()));
            o.AddPolicy("AccountingAccessPolicy", p => p.Requirements.Add(new AccountingAuthorizationRequirement()));
        });
        foreach (var handler in new[]
                 {
                     typeof(ClientAuthorizationHandler), typeof(ProspectAuthorizationHandler), typeof(ExpertAuthorizationHandler),
                     typeof(RvdAuthorizationHandler), typeof(RvdOrExpertAuthorizationHandler), typeof(SaasConsoleAuthorizationHandler),
                     typeof(AutonomousOrMixteSaasClientCheckAuthorizationHandler), typeof(AdministratedOrMixteSaasClientAuthorizationHandler),
                     typeof(AdminCheckAuthorizationHandler), typeof(IsAccountingAuthorizationHandler), typeof(AccountingAuthorizationHandler)
                 })
        {
            // Every registered IAuthorizationHandler is run for each requirement of the policy.
            // Each handler acts only on its own requirement type, so registering all of them does
            // not change a single policy's result.
            services.AddTransient(typeof(IAuthorizationHandler), handler);
        }
        // A singleton, so the instance the tier delegate writes to is the one the handlers see
        // through the transient TierService.
        services.AddSingleton<IUserService, UserService>();
        services.AddTransient<ITierService, TierService>();
        services.AddSingleton<IErrorsService, ErrorsService>();
        services.AddSingleton<ILoggerService>(new LoggerService(NullLoggerFactory.Instance));
        services.AddSingleton<IHttpService>(new HttpService(new HttpClient { BaseAddress = new Uri("http://unused/") }));
        services.AddSingleton<AuthenticationStateProvider>(new FixedAuthenticationStateProvider(user));

        // await using disposes the container and its singletons when the check ends.
        await using var provider = services.BuildServiceProvider();
        var userService = provider.GetRequiredService<IUserService>();
        // The tier is written first, then loading is marked as finished. The policy is decided
        // only after both steps.
        tier(userService);
        userService.TiersLoadingFinished();

        // AuthorizeAsync with a policy name looks up that policy and runs its requirements against
        // this user. Succeeded is true only when every requirement is met.
        var result = await provider.GetRequiredService<IAuthorizationService>().AuthorizeAsync(user, policy);
        return result.Succeeded;
    }

    /// <summary>
    /// Sets a non-null tier with the given kind and leaves SaasTierType at its default, so only the
    /// tier kind varies.
    /// </summary>
    private static Action<IUserService> Kind(TierType type) => u =>
    {
        u.Tier = new TierModel();
        u.TierType = type;
    };

    /// <summary>
    /// With loaded false, Tier is set to null (the ! only quiets the nullability check), which the
    /// Saas policies must refuse. TierType is always Client here.
    /// </summary>
    private static Action<IUserService> Saas(SaasTierType type, bool loaded = true) => u =>
    {
        u.Tier = loaded ? new TierModel() : null!;
        u.TierType = TierType.Client;
        u.SaasTierType = type;
    };

    [Fact]
    public async Task Tier_kind_policies_follow_the_account_kind()
    {
        Assert.True(await Allowed("ClientPolicy", Kind(TierType.Client)));
        // FakeClient is admitted by the client policy like Client, while Prospect is refused.
        Assert.True(await Allowed("ClientPolicy", Kind(TierType.FakeClient)));
        Assert.False(await Allowed("ClientPolicy", Kind(TierType.Prospect)));

        Assert.True(await Allowed("ProspectPolicy", Kind(TierType.Prospect)));
        Assert.False(await Allowed("ProspectPolicy", Kind(TierType.Client)));

        // The expert policy admits EndUserCustomer but refuses Reseller; the Rvd and RvdOrExpert
        // cases below cover ResellerHub, Expert and Integrateur.
        Assert.True(await Allowed("ExpertPolicy", Kind(TierType.EndUserCustomer)));
        Assert.False(await Allowed("ExpertPolicy", Kind(TierType.Reseller)));

        Assert.True(await Allowed("RvdPolicy", Kind(TierType.ResellerHub)));
        Assert.False(await Allowed("RvdPolicy", Kind(TierType.Expert)));

        Assert.True(await Allowed("RvdOrExpertPolicy", Kind(TierType.Expert)));
        Assert.True(await Allowed("RvdOrExpertPolicy", Kind(TierType.Integrateur)));
        Assert.False(await Allowed("RvdOrExpertPolicy", Kind(TierType.Client)));
    }

    [Fact]
    public async Task Saas_policies_follow_the_saas_category_and_need_a_loaded_tier()
    {
        // The console admits an expired expert and an Rvd Saas tier, refuses NotClient, and
        // refuses ClientMixte when no tier is loaded.
        Assert.True(await Allowed("CheckTiersCanAccessSaasConsole", Saas(SaasTierType.ExpertSaasExpire)));
        Assert.True(await Allowed("CheckTiersCanAccessSaasConsole", Saas(SaasTierType.RvdSaas)));
        Assert.False(await Allowed("CheckTiersCanAccessSaasConsole", Saas(SaasTierType.NotClient)));
        Assert.False(await Allowed("CheckTiersCanAccessSaasConsole", Saas(SaasTierType.ClientMixte, loaded: false)));

        // The autonomous policy and the administrated policy both admit ClientMixte, and each
        // refuses the other's single category.
        Assert.True(await Allowed("CheckTiersIsSaasAutonomousOrMixteClient", Saas(SaasTierType.ClientAutonome)));
        Assert.True(await Allowed("CheckTiersIsSaasAutonomousOrMixteClient", Saas(SaasTierType.ClientMixte)));
        Assert.False(await Allowed("CheckTiersIsSaasAutonomousOrMixteClient", Saas(SaasTierType.ClientAdministre)));
        Assert.False(await Allowed("CheckTiersIsSaasAutonomousOrMixteClient", Saas(SaasTierType.ClientAutonome, loaded: false)));

        Assert.True(await Allowed("CheckTiersIsSaasAdministratedOrMixteClient", Saas(SaasTierType.ClientAdministre)));
        Assert.True(await Allowed("CheckTiersIsSaasAdministratedOrMixteClient", Saas(SaasTierType.ClientMixte)));
        Assert.False(await Allowed("CheckTiersIsSaasAdministratedOrMixteClient", Saas(SaasTierType.ClientAutonome)));
    }

    [Fact]
    public async Task Profile_policies_follow_the_role_claims()
    {
        // The tier is a plain client for every case here, so only the role claims vary.
        var client = Kind(TierType.Client);

        Assert.True(await Allowed("CheckUserIsAdmin", client, Profile.Administrator));
        Assert.True(await Allowed("CheckUserIsAdmin", client, Profile.Discovery_Administrator));
        // Several roles without an administrator role are refused; holding Accounting does not
        // grant admin.
        Assert.False(await Allowed("CheckUserIsAdmin", client, Profile.Light, Profile.Accounting));

        Assert.True(await Allowed("IsAccounting", client, Profile.Accounting));
        Assert.False(await Allowed("IsAccounting", client, Profile.Admin));

        // Light or Admin grant accounting access, while Accounting alone and no role at all are
        // refused.
        Assert.True(await Allowed("AccountingAccessPolicy", client, Profile.Light));
        Assert.True(await Allowed("AccountingAccessPolicy", client, Profile.Admin));
        Assert.False(await Allowed("AccountingAccessPolicy", client, Profile.Accounting));
        Assert.False(await Allowed("AccountingAccessPolicy", client));
    }
}
