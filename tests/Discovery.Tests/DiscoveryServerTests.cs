using System.Net;
using Discovery.BusinessLogic.Services;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Privivan.Authentification.Dtos;
using System.Security.Claims;
using Xunit;

namespace Discovery.Tests;

/// <summary>
/// The server stand-in (stubs/DiscoveryServer): a seeded user signs in through the OpenID Connect
/// code flow with PKCE, and the shell's start-up calls answer through the real BusinessLogic
/// services with the access token as bearer.
/// </summary>
public class DiscoveryServerTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    private sealed class FixedAuthenticationStateProvider(ClaimsPrincipal user) : AuthenticationStateProvider
    {
        public override Task<AuthenticationState> GetAuthenticationStateAsync() => Task.FromResult(new AuthenticationState(user));
    }

    [Fact]
    public async Task A_seeded_user_signs_in_with_pkce_and_userinfo_gives_the_claims_the_client_reads()
    {
        var (_, claims) = await ServerSignIn.SignInAsync(factory, "marc.leroy@cabinet-leroy.test");

        Assert.Equal("user-301", claims.GetProperty("sub").GetString());
        Assert.Equal("marc.leroy@cabinet-leroy.test", claims.GetProperty("email").GetString());
        Assert.Equal("Marc", claims.GetProperty("given_name").GetString());
        Assert.Equal(new[] { "Discovery_Administrator", "Admin", "Expert" }, claims.GetProperty("role").EnumerateArray().Select(r => r.GetString()));
        Assert.Equal("EXP001", claims.GetProperty("pcfCode").GetString());
        Assert.Equal("301", claims.GetProperty("contactId").GetString());
        Assert.Equal("Expert", claims.GetProperty("tierType").GetString());
        Assert.Equal("PRE", claims.GetProperty("saasTierType").GetString());
        Assert.Equal("true", claims.GetProperty("hasHorizonAccess").GetString());
    }

    [Fact]
    public async Task A_wrong_password_shows_the_form_again_and_the_api_refuses_calls_without_a_token()
    {
        var client = factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
        var answer = await client.PostAsync("/connect/authorize", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["client_id"] = "discovery_client", ["redirect_uri"] = ServerSignIn.RedirectUri, ["response_type"] = "code",
            ["code_challenge"] = "abc", ["email"] = "marc.leroy@cabinet-leroy.test", ["password"] = "wrong",
        }));

        Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
        Assert.Contains("wrong password", await answer.Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("/api/v1/tier/EXP001")).StatusCode);
    }

    [Fact]
    public async Task The_shell_loads_the_signed_in_user_and_their_tier_through_the_business_logic_services()
    {
        var (accessToken, claims) = await ServerSignIn.SignInAsync(factory, "hugo.lambert@garage-lambert.test");
        var http = new HttpService(ServerSignIn.ApiClient(factory, accessToken));
        var logger = new LoggerService(NullLoggerFactory.Instance);
        var errors = new ErrorsService();
        var raised = new List<IErrorReturn>();
        errors.ErrorHappened += e => { raised.Add(e); return Task.CompletedTask; };
        var userService = new UserService(new ServiceCollection().BuildServiceProvider().GetRequiredService<IServiceScopeFactory>());
        // The calls made here use neither navigation nor media queries.
        var loginService = new LoginService(http, userService, logger, errors, null!, null!);

        var authentication = new AuthenticationService(new FixedAuthenticationStateProvider(ServerSignIn.Principal(claims)), userService, loginService);
        await authentication.SetupTask;

        Assert.True(authentication.IsAuthenticated);
        Assert.Equal("SAD001", userService.PcfCode);
        Assert.Equal(TierType.Client, userService.TierType);
        Assert.Equal(601, userService.AuthentifiedUser.ContactId);
        Assert.Equal("Lambert", userService.AuthentifiedUser.LastName);
        Assert.True(userService.AuthentifiedUser.IsAdmin);

        var tierService = new TierService(http, userService, logger, errors);
        Assert.True(await tierService.Load());

        Assert.Equal("Garage Lambert", userService.CompanyName);
        Assert.Equal(SaasTierType.ClientAdministre, userService.SaasTierType);
        Assert.Equal(601, Assert.Single(userService.Tier.Contacts).ContactId);
        Assert.True(userService.IsTiersLoaded);
        Assert.Equal("Hugo", (await loginService.GetUserByContactId(601))!.FirstName);
        Assert.Empty(raised);
    }
}
