using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text.Json;
using Bunit;
using Bunit.TestDoubles;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.Authorization;
using Discovery.BusinessLogic.Services.Authorization.ClientPolicy;
using Discovery.BusinessLogic.Services.Authorization.CreditInformationPolicy;
using Discovery.BusinessLogic.Services.Authorization.FormationPolicy;
using Discovery.BusinessLogic.Services.Authorization.HorizonPolicy;
using Discovery.BusinessLogic.Services.Authorization.HubbixPolicy;
using Discovery.BusinessLogic.Services.Authorization.OnlineBackupPolicy;
using Discovery.BusinessLogic.Services.Authorization.RvdOrExpert;
using Discovery.BusinessLogic.Services.Authorization.SaasPolicy;
using Discovery.BusinessLogic.Services.Authorization.SaasConsolePolicy;
using Discovery.BusinessLogic.Services.Authorization.SoftwaresAndServices;
using Discovery.BusinessLogic.Services.Authorization.TechnicalSupport;
using Discovery.Client;
using Discovery.Client.Extensions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Xunit;

namespace Discovery.Tests;

/// <summary>
/// A bunit context joined as the program joins the client: AddServices, AddViewModels,
/// AddAuthorizationHandlers, the client's appsettings.json and options, an HttpClient over the
/// server stand-in (<see cref="WebApplicationFactory{Program}"/> of stubs/DiscoveryServer, whose
/// requests carry the signed-in user's access token), bunit's test authentication holding that
/// user's userinfo claims, and the program's own authorization service, so that the policies a
/// test adds (<see cref="AddPolicies"/>) are decided by the program's handlers.
/// JS interop is loose: calls the test does not set up answer the default.
/// </summary>
public sealed class PortalTestContext : BunitContext
{
    /// <summary>The requirement that Program.cs adds for each policy name, for the names the tests use.</summary>
    private static readonly Dictionary<string, Func<IAuthorizationRequirement>> Requirements = new()
    {
        ["AccountingAccessPolicy"] = () => new AccountingAuthorizationRequirement(),
        ["ActivationPolicy"] = () => new ActivationAuthorizationRequirement(),
        ["AmplifyPolicy"] = () => new Discovery.BusinessLogic.Services.Authorization.AmplifyPolicy.AmplifyAuthorizationRequirement(),
        ["BillingAddressPolicy"] = () => new Discovery.BusinessLogic.Services.Authorization.BillingAddressPolicy.BillingAddressAuthorizationRequirement(),
        ["BillInformationPolicy"] = () => new Discovery.BusinessLogic.Services.Authorization.BillInformationPolicy.BillInformationAuthorizationRequirement(),
        ["BillPaymentModePolicy"] = () => new Discovery.BusinessLogic.Services.Authorization.BillPaymentModePolicy.BillPaymentModeAuthorizationRequirement(),
        ["CheckTiersCanAccessSaasConsole"] = () => new SaasConsoleAuthorizationRequirement(),
        ["CheckUserIsAdmin"] = () => new AdminCheckAuthorizationRequirement(),
        ["CheckTiersIsSaasExpertOrSaasRvd"] = () => new SaasExpertOrSaasRvdCheckAuthorizationRequirement(),
        ["CheckTiersIsSaasExpert"] = () => new SaasExpertCheckAuthorizationRequirement(),
        ["CheckTiersIsSaasRvd"] = () => new SaasRvdCheckAuthorizationRequirement(),
        ["CheckTiersCanAccesSaasMyCollabTab"] = () => new Discovery.BusinessLogic.Services.Authorization.SaasConsoleFolderDetailsPolicy.MyCollabTabAuthorizationRequirement(),
        ["CheckRdvCollabClientManagement"] = () => new RvdCollabClientManagementAuthorizationRequirement(),
        ["CheckRdvCollabExpertManagement"] = () => new RvdCollabsExpertManagementAutorizationRequirement(),
        ["CheckTiersIsSaasAdministratedOrMixteClient"] = () => new AdministratedOrMixteSaasClientAuthorizationRequirement(),
        ["CheckTiersIsAutonomousOrRvdSaasClient"] = () => new AutonomousOrRvdClientAuthorizationRequirement(),
        ["CheckTiersIsAutonomousSaasClient"] = () => new AutonomousSaasClientAuthorizationRequirement(),
        ["CheckUserIsNotAdministratedSaasClient"] = () => new NotAdministratedSaasClientAuthorizationRequirement(),
        ["CheckTiersIsSaasMixteClient"] = () => new MixteSaasClientAuthorizationRequirement(),
        ["ContactCheck"] = () => new ContactCheckAuthorizationRequirement(),
        ["CreditInformationPolicy"] = () => new CreditInformationAuthorizationRequirement(),
        ["CustomerManagementPolicy"] = () => new Discovery.BusinessLogic.Services.Authorization.CustomerManagementPolicy.CustomerManagementAuthorizationRequirement(),
        ["FolderExpertListPolicy"] = () => new Discovery.BusinessLogic.Services.Authorization.FolderExpertListPolicy.FolderExpertListAuthorizationRequirement(),
        ["MyfoldersPolicy"] = () => new Discovery.BusinessLogic.Services.Authorization.MyfoldersPolicy.MyfoldersAuthorizationRequirement(),
        ["PersonalInformationsPolicy"] = () => new Discovery.BusinessLogic.Services.Authorization.PersonalInformationsPolicy.PersonalInformationsAuthorizationRequirement(),
        ["SaasCollaboratorListPolicy"] = () => new Discovery.BusinessLogic.Services.Authorization.SaasCollaboratorListPolicy.SaasCollaboratorListAuthorizationRequirement(),
        ["ClientDigitalTrainingPolicy"] = () => new ClientDigitalTrainingAuthorizationRequirement(),
        ["ContactAssistanceAccessPolicy"] = () => new Discovery.BusinessLogic.Services.Authorization.ContactsAppointmentPolicy.AssistanceBlocAccessAuthorizationRequirement(),
        ["ContactCommercialAccessPolicy"] = () => new Discovery.BusinessLogic.Services.Authorization.ContactsAppointmentPolicy.CommercialServiceBlocAccessAuthorizationRequirement(),
        ["ContactPartnershipAccessPolicy"] = () => new Discovery.BusinessLogic.Services.Authorization.ContactsAppointmentPolicy.PartnershipBlocAccessAuthorizationRequirement(),
        ["ClientPolicy"] = () => new ClientAuthorizationRequirement(),
        ["CodeOfTheDayPolicy"] = () => new CodeOfTheDayAuthorizationRequirement(),
        ["ExpertPolicy"] = () => new ExpertAuthorizationRequirement(),
        ["FormationPolicy"] = () => new FormationAuthorazitionRequirement(),
        ["HorizonPolicy"] = () => new HorizonAuthorizationRequirement(),
        ["HubbixPolicy"] = () => new HubbixAuthorizationRequirement(),
        ["JeDeclarePolicy"] = () => new JeDeclareAuthorizationRequirement(),
        ["LeadsAccessPolicy"] = () => new LeadsAccessAuthorizationRequirement(),
        ["MySoftwaresAndServicesPolicy"] = () => new MySoftwaresAndServicesAuthorizationRequirement(),
        ["OnlineBackupPolicy"] = () => new OnlineBackupAuthorizationRequirement(),
        ["ProspectOrClientPolicy"] = () => new ProspectOrClientAuthorizationRequirement(),
        ["ProspectPolicy"] = () => new ProspectAuthorizationRequirement(),
        ["RvdOrExpertPolicy"] = () => new RvdOrExpertAuthorizationRequirement(),
        ["RvdPolicy"] = () => new RvdAuthorizationRequirement(),
        ["TechnicalSupportPolicy"] = () => new TechnicalSupportAuthorizationRequirement(),
        ["TrialVersionsPolicy"] = () => new TrialVersionsAuthorizationRequirement(),
    };

    /// <summary>The policies that the shell (MainLayout, NavMenu, TopNav, their widgets, HeaderNavigationLinkService) asks for.</summary>
    public static readonly string[] ShellPolicies = Requirements.Keys.ToArray();

    private readonly WebApplicationFactory<Program> _factory;

    /// <summary>Waits without their own timeout allow for a slow machine running the server stand-in and the page together.</summary>
    static PortalTestContext() => DefaultWaitTimeout = TimeSpan.FromSeconds(10);

    public PortalTestContext(WebApplicationFactory<Program> factory)
    {
        _factory = factory;
        JSInterop.Mode = JSRuntimeMode.Loose;

        Configuration = new ConfigurationBuilder().AddJsonFile(ClientAppSettingsPath()).Build();
        Services.AddSingleton<IConfiguration>(Configuration);
        Services.AddOptions();
        Services.AddDiscoveryOptions(Configuration);

        // As Program: a plain HttpClient per scope, here over the server stand-in with the bearer.
        Services.AddScoped(_ => AccessToken is null ? _factory.CreateClient() : ServerSignIn.ApiClient(_factory, AccessToken));
        Services.AddAuthorizationHandlers();
        Services.AddViewModels();
        Services.AddServices();

        Authorization = AddAuthorization();
        // bunit's authorization service grants what the test names; the program's one runs the handlers.
        Services.RemoveAll<IAuthorizationService>();
        Services.RemoveAll<IAuthorizationPolicyProvider>();
        Services.AddAuthorizationCore();
    }

    public IConfiguration Configuration { get; }

    public BunitAuthorizationContext Authorization { get; }

    /// <summary>The access token of the signed-in user, null before <see cref="SignInAsync"/>.</summary>
    public string? AccessToken { get; private set; }

    /// <summary>The signed-in user's claims as the client holds them (null before sign-in).</summary>
    public ClaimsPrincipal? User { get; private set; }

    public IUserService UserService => Services.GetRequiredService<IUserService>();

    /// <summary>
    /// Signs the seeded user in on the stand-in: the HttpClient then sends their access token and
    /// the test authentication holds their userinfo claims (roles as roles). Returns the userinfo.
    /// </summary>
    public async Task<JsonElement> SignInAsync(string email)
    {
        var (accessToken, userInfo) = await ServerSignIn.SignInAsync(_factory, email);
        AccessToken = accessToken;
        User = ServerSignIn.Principal(userInfo);

        Authorization.SetAuthorized(User.Identity!.Name ?? email);
        // Roles before claims: bunit's SetRoles rebuilds the user without the claims set before.
        Authorization.SetRoles(User.Claims.Where(c => c.Type == "role").Select(c => c.Value).ToArray());
        Authorization.SetClaims(User.Claims.Select(c => new Claim(c.Type, c.Value)).ToArray());
        return userInfo;
    }

    /// <summary>Adds, for each name, the policy with the requirement that Program.cs gives it.</summary>
    public PortalTestContext AddPolicies(params string[] names)
    {
        foreach (var name in names)
        {
            Assert.True(Requirements.TryGetValue(name, out var requirement), $"No requirement known for policy {name}: add Program.cs's one to PortalTestContext.");
            Services.Configure<AuthorizationOptions>(o => o.AddPolicy(name, p => p.Requirements.Add(requirement!())));
        }
        return this;
    }

    /// <summary>As TierLoader: waits until IUserService has loaded the signed-in user's tier.</summary>
    public async Task WaitTiersLoadedAsync()
    {
        var userService = UserService;
        await userService.WaitTiersLoadedTask.WaitAsync(TimeSpan.FromSeconds(30));
        Assert.True(userService.IsTiersLoaded, "The tier did not load.");
    }

    /// <summary>Decides a policy for the signed-in user through the program's authorization service.</summary>
    public async Task<bool> IsAllowedAsync(string policy)
    {
        var user = (await Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync()).User;
        return (await Services.GetRequiredService<IAuthorizationService>().AuthorizeAsync(user, policy)).Succeeded;
    }

    private static string ClientAppSettingsPath()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir is not null; dir = dir.Parent)
        {
            var path = Path.Combine(dir.FullName, "002_DiscoveryClient", "src", "wwwroot", "appsettings.json");
            if (File.Exists(path))
            {
                return path;
            }
        }
        throw new FileNotFoundException("The client's wwwroot/appsettings.json was not found above " + AppContext.BaseDirectory);
    }
}
