/*
 * Starts the Blazor WebAssembly client. It registers dozens of named authorization policies, each
 * holding exactly one requirement object, and a named HttpClient aimed at the configured server
 * host. It also sets up OIDC sign-in with extra scopes and a custom claims principal factory, plus
 * Fluxor state built from two scanned assemblies. After the host is built, it reads iAdvize
 * settings from configuration and hands them to JavaScript, then asks JavaScript to load the
 * iAdvize script. The settings call must come before the load call, and both run before RunAsync,
 * so the page is not yet rendering while they run.
 */
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.Authorization;
using Discovery.BusinessLogic.Services.Authorization.ClientPolicy;
using Discovery.BusinessLogic.Services.Authorization.ContactsAppointmentPolicy;
using Discovery.BusinessLogic.Services.Authorization.CreditInformationPolicy;
using Discovery.BusinessLogic.Services.Authorization.CustomerManagementPolicy;
using Discovery.BusinessLogic.Services.Authorization.FormationPolicy;
using Discovery.BusinessLogic.Services.Authorization.HorizonPolicy;
using Discovery.BusinessLogic.Services.Authorization.HubbixPolicy;
using Discovery.BusinessLogic.Services.Authorization.OnlineBackupPolicy;
using Discovery.BusinessLogic.Services.Authorization.RvdOrExpert;
using Discovery.BusinessLogic.Services.Authorization.SaasConsoleFolderDetailsPolicy;
using Discovery.BusinessLogic.Services.Authorization.SaasConsolePolicy;
using Discovery.BusinessLogic.Services.Authorization.SaasPolicy;
using Discovery.BusinessLogic.Services.Authorization.SoftwaresAndServices;
using Discovery.BusinessLogic.Services.Authorization.SponsorshipProgramPolicy;
using Discovery.BusinessLogic.Services.Authorization.TechnicalSupport;
using Discovery.Client.Authentication;
using Discovery.Client.Extensions;
using Fluxor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Discovery.Client
{
    /// <summary>
    /// Holds only the static entry point; nothing here is instantiated.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Async so the JavaScript interop calls can be awaited between building the host and
        /// running it.
        /// </summary>
        public static async Task Main(string[] args)
        {
            // CreateDefault supplies logging, the JS runtime and configuration read from the app's
            // wwwroot appsettings files, which the "Server:Host", "OpenIdConnect" and "IAdvize"
            // lookups below depend on.
            WebAssemblyHostBuilder? builder = WebAssemblyHostBuilder.CreateDefault(args);
            // The host page must contain an element matching the CSS selector "app", or the root
            // component has nowhere to render.
            builder.RootComponents.Add<App>("app");
            // Information and Debug messages from the framework and app are dropped; only Warning
            // and above reach the browser console.
            builder.Logging.SetMinimumLevel(LogLevel.Warning);

            builder.Services.AddOptions();
            // Each policy name is a string key looked up at runtime, so renaming one here without
            // updating its users fails only when that policy is evaluated. A requirement succeeds
            // only when some registered IAuthorizationHandler marks it as met; if none handles it,
            // the policy always fails.
            builder.Services.AddAuthorizationCore(options =>
            {
                options.AddPolicy("NotAdministratedOrExpiredExpert", policy => policy.Requirements.Add(new NotAdministratedOrExpiredExpertAuthorizationRequirement()));
                options.AddPolicy("ContactCheck", policy => policy.Requirements.Add(new ContactCheckAuthorizationRequirement()));
                options.AddPolicy("IsAccounting", policy => policy.Requirements.Add(new IsAccountingAuthorizationRequirement()));
                options.AddPolicy("AccountingAccessPolicy", policy => policy.Requirements.Add(new AccountingAuthorizationRequirement()));
                options.AddPolicy("UrlAuthorizationProfile", policy => policy.Requirements.Add(new UrlAuthorizationProfileRequirement()));
                options.AddPolicy("UrlAuthorizationTiersType", policy => policy.Requirements.Add(new UrlAuthorizationTiersTypeRequirement()));
                options.AddPolicy("UrlWithContactIdAuthorizationProfile", policy => policy.Requirements.Add(new UrlWithContactIdAuthorizationProfileRequirement()));
                options.AddPolicy("CheckTiersIsSaasExpert", policy => policy.Requirements.Add(new SaasExpertCheckAuthorizationRequirement()));
                options.AddPolicy("CheckTiersIsSaasRvd", policy => policy.Requirements.Add(new SaasRvdCheckAuthorizationRequirement()));
                options.AddPolicy("CheckRdvCollabClientManagement", policy => policy.Requirements.Add(new RvdCollabClientManagementAuthorizationRequirement()));
                options.AddPolicy("CheckRdvCollabExpertManagement", policy => policy.Requirements.Add(new RvdCollabsExpertManagementAutorizationRequirement()));
                // Written with the full namespace because that namespace is not among the using
                // directives above; the same holds for the other fully qualified requirement types
                // in this block.
                options.AddPolicy("BillInformationPolicy", policy => policy.Requirements.Add(new Discovery.BusinessLogic.Services.Authorization.BillInformationPolicy.BillInformationAuthorizationRequirement()));
                options.AddPolicy("BillPaymentModePolicy", policy => policy.Requirements.Add(new Discovery.BusinessLogic.Services.Authorization.BillPaymentModePolicy.BillPaymentModeAuthorizationRequirement()));
                options.AddPolicy("CreditInformationPolicy", policy => policy.Requirements.Add(new CreditInformationAuthorizationRequirement()));
                options.AddPolicy("CheckUserIsAdmin", policy => policy.Requirements.Add(new AdminCheckAuthorizationRequirement()));
                options.AddPolicy("CheckUserIsNotAdministratedSaasClient", policy => policy.Requirements.Add(new NotAdministratedSaasClientAuthorizationRequirement()));
                options.AddPolicy("SaasCollaboratorListPolicy", policy => policy.Requirements.Add(new Discovery.BusinessLogic.Services.Authorization.SaasCollaboratorListPolicy.SaasCollaboratorListAuthorizationRequirement()));
                options.AddPolicy("BillingAddressPolicy", policy => policy.Requirements.Add(new Discovery.BusinessLogic.Services.Authorization.BillingAddressPolicy.BillingAddressAuthorizationRequirement()));
                options.AddPolicy("PersonalInformationsPolicy", policy => policy.Requirements.Add(new Discovery.BusinessLogic.Services.Authorization.PersonalInformationsPolicy.PersonalInformationsAuthorizationRequirement()));
                options.AddPolicy("FolderExpertListPolicy", policy => policy.Requirements.Add(new Discovery.BusinessLogic.Services.Authorization.FolderExpertListPolicy.FolderExpertListAuthorizationRequirement()));
                options.AddPolicy("MyfoldersPolicy", policy => policy.Requirements.Add(new Discovery.BusinessLogic.Services.Authorization.MyfoldersPolicy.MyfoldersAuthorizationRequirement()));
                options.AddPolicy("CheckTiersIsSaasAutonomousOrMixteClient", policy => policy.Requirements.Add(new AutonomousOrMixteSaasClientCheckAuthorizationRequirement()));
                options.AddPolicy("CheckTiersIsSaasAdministratedOrMixteClient", policy => policy.Requirements.Add(new AdministratedOrMixteSaasClientAuthorizationRequirement()));
                options.AddPolicy("CheckTiersIsSaasMixteClient", policy => policy.Requirements.Add(new MixteSaasClientAuthorizationRequirement()));
                options.AddPolicy("CheckTiersIsAutonomousSaasClient", policy => policy.Requirements.Add(new AutonomousSaasClientAuthorizationRequirement()));
                options.AddPolicy("CheckTiersIsAutonomousOrRvdSaasClient", policy => policy.Requirements.Add(new AutonomousOrRvdClientAuthorizationRequirement()));
                options.AddPolicy("CheckTiersIsSaasExpertOrSaasRvd", policy => policy.Requirements.Add(new SaasExpertOrSaasRvdCheckAuthorizationRequirement()));
                options.AddPolicy("CheckTiersCanAccessSaasConsole", policy => policy.Requirements.Add(new SaasConsoleAuthorizationRequirement()));
                options.AddPolicy("CheckTiersCanAccesSaasMyCollabTab", policy => policy.Requirements.Add(new MyCollabTabAuthorizationRequirement()));
                options.AddPolicy("HubbixPolicy", policy => policy.Requirements.Add(new HubbixAuthorizationRequirement()));
                options.AddPolicy("HorizonPolicy", policy => policy.Requirements.Add(new HorizonAuthorizationRequirement()));
                options.AddPolicy("OnlineBackupPolicy", policy => policy.Requirements.Add(new OnlineBackupAuthorizationRequirement()));
                options.AddPolicy("MySoftwaresAndServicesPolicy", policy => policy.Requirements.Add(new MySoftwaresAndServicesAuthorizationRequirement()));
                options.AddPolicy("CustomerManagementPolicy", policy => policy.Requirements.Add(new CustomerManagementAuthorizationRequirement()));
                options.AddPolicy("RvdOrExpertPolicy", policy => policy.Requirements.Add(new RvdOrExpertAuthorizationRequirement()));
                options.AddPolicy("JeDeclarePolicy", policy => policy.Requirements.Add(new JeDeclareAuthorizationRequirement()));
                options.AddPolicy("TechnicalSupportPolicy", policy => policy.Requirements.Add(new TechnicalSupportAuthorizationRequirement()));
                options.AddPolicy("ProspectPolicy", policy => policy.Requirements.Add(new ProspectAuthorizationRequirement()));
                options.AddPolicy("ClientPolicy", policy => policy.Requirements.Add(new ClientAuthorizationRequirement()));
                options.AddPolicy("ProspectOrClientPolicy", policy => policy.Requirements.Add(new ProspectOrClientAuthorizationRequirement()));
                options.AddPolicy("TrialVersionsPolicy", policy => policy.Requirements.Add(new TrialVersionsAuthorizationRequirement()));
                options.AddPolicy("RvdPolicy", policy => policy.Requirements.Add(new RvdAuthorizationRequirement()));
                options.AddPolicy("ExpertPolicy", policy => policy.Requirements.Add(new ExpertAuthorizationRequirement()));
                options.AddPolicy("CodeOfTheDayPolicy", policy => policy.Requirements.Add(new CodeOfTheDayAuthorizationRequirement()));
                options.AddPolicy("ClientDigitalTrainingPolicy", policy => policy.Requirements.Add(new ClientDigitalTrainingAuthorizationRequirement()));
                options.AddPolicy("ContactCommercialAccessPolicy", policy => policy.Requirements.Add(new CommercialServiceBlocAccessAuthorizationRequirement()));
                options.AddPolicy("ContactPartnershipAccessPolicy", policy => policy.Requirements.Add(new PartnershipBlocAccessAuthorizationRequirement()));
                options.AddPolicy("ContactAssistanceAccessPolicy", policy => policy.Requirements.Add(new AssistanceBlocAccessAuthorizationRequirement()));
                options.AddPolicy("LeadsAccessPolicy", policy => policy.Requirements.Add(new LeadsAccessAuthorizationRequirement()));
                options.AddPolicy("FormationPolicy", policy => policy.Requirements.Add(new FormationAuthorazitionRequirement()));
                options.AddPolicy("AmplifyPolicy", policy => policy.Requirements.Add(new Discovery.BusinessLogic.Services.Authorization.AmplifyPolicy.AmplifyAuthorizationRequirement()));
                options.AddPolicy("ActivationPolicy", policy => policy.Requirements.Add(new Discovery.BusinessLogic.Services.Authorization.TechnicalSupport.ActivationAuthorizationRequirement()));
                //Programme de parrainage
                options.AddPolicy("SponsorshipProgramPolicy", policy => policy.Requirements.Add(new SponsorshipProgramAuthorizationRequirement()));

            });
            // AddHttpMessageHandler resolves the handler from DI, so this registration must exist
            // or creating the "DiscoveryApi" client throws. In WebAssembly a scoped service lives
            // for the whole app session.
            builder.Services.AddScoped<ServerAddressAuthorizationMessageHandler>();

            // The configure lambda runs each time the named client is created, so a missing
            // "Server:Host" value makes new Uri throw then, not at startup. Relative request paths
            // resolve against this base, and standard Uri rules drop the last path segment of a
            // base without a trailing slash.
            builder.Services.AddHttpClient("DiscoveryApi", client => client.BaseAddress = new Uri(builder.Configuration["Server:Host"]))
                .AddHttpMessageHandler<ServerAddressAuthorizationMessageHandler>();


            // Lets components inject a plain HttpClient and receive the named client, message
            // handler included, instead of an unconfigured one.
            builder.Services.AddScoped(sp => sp.GetRequiredService<IHttpClientFactory>().CreateClient("DiscoveryApi"));
            builder.Services.AddAuthorizationHandlers();
            builder.Services.AddViewModels();
            builder.Services.AddServices();

            // Registers the remote authentication services. The options lambda configures the OIDC
            // provider and user mapping used at sign-in.
            builder.Services.AddOidcAuthentication(options =>
            {
                // Binding runs first, so values from the "OpenIdConnect" section fill
                // ProviderOptions (such as Authority and ClientId). The scope additions below then
                // append to whatever DefaultScopes already holds.
                builder.Configuration.Bind("OpenIdConnect", options.ProviderOptions);
                // In the OpenID Connect standard, offline_access asks the provider for a refresh
                // token so access can be renewed without a new interactive login.
                options.ProviderOptions.DefaultScopes.Add("offline_access");
                options.ProviderOptions.DefaultScopes.Add("email");
                // These scope names are sent verbatim in the authorization request; the provider
                // decides which it grants, and any claims they carry only appear if it issues
                // them.
                options.ProviderOptions.DefaultScopes.Add("discovery_client");
                options.ProviderOptions.DefaultScopes.Add("discovery_server");
                options.ProviderOptions.DefaultScopes.Add("roles");
                options.ProviderOptions.DefaultScopes.Add("IdentityServerApi");
                options.ProviderOptions.DefaultScopes.Add("phone");
                options.ProviderOptions.DefaultScopes.Add("deskPhoneNumber");
                options.ProviderOptions.DefaultScopes.Add("hasHubbixAccess");
                options.ProviderOptions.DefaultScopes.Add("tierType");
                options.ProviderOptions.DefaultScopes.Add("saasTierType");
                options.ProviderOptions.DefaultScopes.Add("hasHorizonAccess");
                options.ProviderOptions.DefaultScopes.Add("prosimecms");
                options.ProviderOptions.DefaultScopes.Add("ms_elearning");
                // Role checks such as IsInRole and role-based authorization read claims of type
                // "role" from the user principal.
                options.UserOptions.RoleClaim = "role";
            }).AddAccountClaimsPrincipalFactory<CustomUserFactory>();
            // Takes the full configuration so it can bind its own sections from the same sources
            // loaded by CreateDefault.
            builder.Services.AddDiscoveryOptions(builder.Configuration);
            // Fluxor discovers features, reducers and effects in both assemblies; state types
            // defined alongside CustomUserFactory are only found because that assembly is scanned
            // too. UseReduxDevTools adds the middleware that connects to the browser's Redux
            // DevTools.
            builder.Services.AddFluxor(config => config
                .ScanAssemblies(typeof(Program).Assembly)
                .ScanAssemblies(typeof(CustomUserFactory).Assembly)
                .UseReduxDevTools());

            // Service registration ends here; everything after this resolves services from the
            // built container.
            var host = builder.Build();
         
            // Resolved from the built host rather than read from builder.Configuration, so it is
            // the configuration the running app's services see.
            var configuration = host.Services.GetRequiredService<IConfiguration>();
            // GetValue returns 0 when the key is missing, and throws if the value cannot be
            // converted to int. A missing "IAdvize:Lang" yields null instead.
            var iAdvizeSid = configuration.GetValue<int>("IAdvize:Sid");
            var iAdvizeLang = configuration.GetValue<string>("IAdvize:Lang");

            var jsRuntime = host.Services.GetRequiredService<IJSRuntime>();
            // The global JavaScript function "setIAdvizeConfig" must already be defined by the
            // host page. This call is not wrapped, so an exception here leaves Main before
            // RunAsync and the app never starts.
            await jsRuntime.InvokeVoidAsync("setIAdvizeConfig", iAdvizeSid, iAdvizeLang);


            // Runs after the settings call so the script finds its sid and language already set
            // when it loads.
            try
            {
                await jsRuntime.InvokeVoidAsync("loadIAdvizeScript");
            }
            catch (Exception ex)
            {
                // Only the message is written, without the stack trace, and startup continues; the
                // app runs without the chat script.
                Console.Error.WriteLine($"Failed to load iAdvize script: {ex.Message}");
            }
            // Starts rendering App into the page; the awaited task lasts as long as the app runs.
            await host.RunAsync();
        }
    }
}
