/*
 * Registers the client's services, view models and authorization handlers with the dependency
 * injection container through three extension methods that each append descriptors and return the
 * same collection, so they can be chained, for example
 * services.AddServices().AddViewModels().AddAuthorizationHandlers(). AddServices mixes lifetimes:
 * singletons and one scoped cookie service hold state shared across consumers, while most business
 * services are transient. AddViewModels and AddAuthorizationHandlers register only transients. All
 * three must run before the service provider is built, because registrations added after that are
 * not seen by it.
 */
using System.Net.Http;
using Blazored.LocalStorage;
using Blazored.SessionStorage;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.Authorization.BillInformationPolicy;
using Discovery.BusinessLogic.Services.Authorization.BillPaymentModePolicy;
using Discovery.BusinessLogic.Services.Authorization.BillingAddressPolicy;
using Discovery.BusinessLogic.Services.Authorization.ClientPolicy;
using Discovery.BusinessLogic.Services.Authorization.ContactsAppointmentPolicy;
using Discovery.BusinessLogic.Services.Authorization.CreditInformationPolicy;
using Discovery.BusinessLogic.Services.Authorization.CustomerManagementPolicy;
using Discovery.BusinessLogic.Services.Authorization.FolderExpertListPolicy;
using Discovery.BusinessLogic.Services.Authorization.FormationPolicy;
using Discovery.BusinessLogic.Services.Authorization.HorizonPolicy;
using Discovery.BusinessLogic.Services.Authorization.HubbixPolicy;
using Discovery.BusinessLogic.Services.Authorization.MyfoldersPolicy;
using Discovery.BusinessLogic.Services.Authorization.OnlineBackupPolicy;
using Discovery.BusinessLogic.Services.Authorization.PersonalInformationsPolicy;
using Discovery.BusinessLogic.Services.Authorization.RvdOrExpert;
using Discovery.BusinessLogic.Services.Authorization.SaasConsoleFolderDetailsPolicy;
using Discovery.BusinessLogic.Services.Authorization.SaasConsolePolicy;
using Discovery.BusinessLogic.Services.Authorization.SaasCollaboratorListPolicy;
using Discovery.BusinessLogic.Services.Authorization.SaasPolicy;
using Discovery.BusinessLogic.Services.Authorization.SoftwaresAndServices;
using Discovery.BusinessLogic.Services.Authorization.TechnicalSupport;
using Discovery.BusinessLogic.Services.Authorization;
using Discovery.BusinessLogic.Services.IBAN;
using Discovery.BusinessLogic.Services.CmsServices;
using Discovery.BusinessLogic.Services.ContactsService;
using Discovery.BusinessLogic.Services.CookieService;
using Discovery.BusinessLogic.Services.CreditCard;
using Discovery.BusinessLogic.Services.Menu;
using Discovery.BusinessLogic.Services.PhoneService;
using Discovery.BusinessLogic.Services.Saas;
using Discovery.BusinessLogic.Services.ZendeskService;
using Discovery.Client.Components.Tutorials;
using Discovery.Client.Helpers;
using Discovery.Client.SaasLauncher;
using Discovery.Client.Services;
using Discovery.Services.CmsService;
using Discovery.ViewModels.ViewModel;
using Discovery.ViewModels.ViewModel.ConsoleSaas.CollabFolderAssignViewModel;
using Discovery.ViewModels.ViewModel.UpdateViewModel;
using Privivan.Common;
using IbanNet.DependencyInjection.ServiceProvider;
using Discovery.BusinessLogic.Services.Authorization.AmplifyPolicy;
using Discovery.Client.Components.UserInformations.UserProfiles;
using ZalnoMex.Blazor.MVVM;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;

namespace Discovery.Client
{
    /// <summary>
    /// Allows to add services from Discovery.BL, and Discovery.ViewModels.
    /// </summary>
    public static class AppBuildingExtensions
    {
        /// <summary>
        /// Add services from Discovery.BL in the context it was indicated that the reference AddServices() indicates this.
        /// </summary>
        public static IServiceCollection AddServices(this IServiceCollection services)
        {
            // Registers the localization infrastructure, so components and services can inject
            // IStringLocalizer<T> and read resource strings for the current culture.
            services.AddLocalization();
            // Library registration extensions come first; because each Add call only appends a
            // descriptor, their position relative to the lines below does not change which
            // implementation the container returns for a given service type.
            services.AddZalnoMexBlazorMVVM();
            // Session storage data lives only as long as the browser tab, while the local storage
            // registered next survives closing the browser; both go through JavaScript interop to
            // the browser's Web Storage.
            services.AddBlazoredSessionStorage();
            services.AddBlazoredLocalStorage();
            // Registers IbanNet's IBAN validation services so that they can be injected wherever
            // IBANs are checked.
            services.AddIbanNet();
            // One tutorial manager is shared by every consumer for the container's lifetime,
            // whereas the launcher below gets a new instance per scope; a singleton must not
            // constructor-inject a scoped service, or the container throws when scope validation
            // is on and otherwise keeps that instance alive forever.
            services.AddSingleton<TutorialManager>();
            services.AddScoped<TutorialLauncher>();
            // A singleton, so every component that injects the user profile provider sees the same
            // instance and whatever state it holds.
            services.AddSingleton<UserProfileProvider>();
            // Navigation and modal display are singletons, so a modal opened or a navigation
            // requested from one component is visible to every other component that injects the
            // same service.
            services.AddSingleton<INavigationService, NavigationService>();
            services.AddSingleton<IModalService, ModalService>();
            //---services--
            services.AddSingleton<ICookieService, CookieService>();
            // The only scoped registration among these stateful services; any singleton here that
            // takes ICookie through its constructor would capture one scope's instance, and with
            // scope validation enabled the container throws InvalidOperationException when
            // resolving it.
            services.AddScoped<ICookie, Cookie>();
            services.AddSingleton<IErrorsService, ErrorsService>();
            services.AddSingleton<IUserService, UserService>();
            // These caches are singletons, so data they store survives page navigation and is
            // shared by every consumer; it stays until the cache itself replaces or clears it.
            services.AddSingleton<ISoftwareAndServiceCache, SoftwareAndServiceCache>();
            services.AddSingleton<IMenuServiceCache, MenuServiceCache>();
            services.AddSingleton<ICustomerManagementDetailPageCache, CustomerManagementDetailPageCache>();
            services.AddSingleton<IRedirectUriService, RedirectUriService>();
            // AppStore is registered by its concrete type, so consumers must inject AppStore
            // itself; there is no interface mapping for it, and the single instance carries shared
            // application state.
            services.AddSingleton<AppStore>();

            // Transient services get a fresh instance on every resolution, so they keep no state
            // between uses; if a singleton above injects one of them, that instance is captured
            // and lives as long as the singleton.
            services.AddTransient<ITierService, TierService>();
            services.AddTransient<INewsService, NewsService>();
            services.AddTransient<IAuthenticationService, AuthenticationService>();
            services.AddTransient<IPreferencesCenterService, PreferencesCenterService>();
            services.AddTransient<IAddressService, AddressService>();
            services.AddTransient<ICountryService, CountryService>();
            services.AddTransient<ILoginService, LoginService>();
            services.AddTransient<IUploadeFileService, UploadeFileService>();
            services.AddTransient<ILicenceService, LicenceService>();
            services.AddTransient<ILoggerService, LoggerService>();
            services.AddTransient<IPhoneService, PhoneService>();
            services.AddTransient<IBillService, BillService>();
            services.AddTransient<ICreditService, CreditService>();
            services.AddTransient<IHeaderNavigationLinkService, HeaderNavigationLinkService>();
            services.AddTransient<ISaasFolderService, SaasFolderService>();
            services.AddTransient<ISaasArticleService, SaasArticleService>();
            services.AddTransient<ISaasLicenceService, SaasLicenceService>();
            services.AddTransient<IFolderService, FolderService>();
            services.AddTransient<IContactService, ContactService>();
            services.AddTransient<ISaasUserService, SaasUserService>();
            services.AddTransient<IAccountExtractService, AccountExtractService>();
            services.AddTransient<IOnlineBackupService, OnlineBackupService>();
            services.AddTransient<ITrialVersionsService, TrialVersionsService>();
            services.AddTransient<ISoftwareDetailService, SoftwareDetailService>();
            services.AddTransient<ISoftwaresAndServicesService, SoftwaresAndServicesService>();
            services.AddTransient<IManageSoftwareService, ManageSoftwareService>();
            services.AddTransient<ICustomerManagementService, CustomerManagementService>();
            services.AddTransient<IEventService, EventService>();
            // ICmsService is mapped to CmsService; both the CmsServices and CmsService namespaces
            // are imported, and the type that resolves is whichever CmsService the compiler binds
            // among them.
            services.AddTransient<ICmsService, CmsService>();
            services.AddTransient<IMyActivityService, MyActivityService>();
            services.AddTransient<IJeDeclareService, JeDeclareService>();
            services.AddTransient<ICodeOfTheDayService, CodeOfTheDayService>();
            services.AddTransient<IElearningService, ElearningService>();
            services.AddTransient<IActivationService, ActivationService>();
            services.AddTransient<IDowloadSoftwaresService, DownloadSoftwaresService>();
            services.AddTransient<IAppointmentService, AppointmentService>();
            services.AddTransient<IIbanService, IbanService>();
            services.AddTransient<ICreditCardService, CreditCardService>();
            services.AddTransient<IZendeskService, ZendeskService>();
            services.AddTransient<IConsoleSaasService, ConsoleSaasService>();
            services.AddTransient<ICompanyService, CompanyService>();
            services.AddTransient<ITerminateContractService, TerminateContractService>();
            services.AddTransient<IMarketingOperationService, MarketingOperationService>();

            // A factory is used instead of letting the container pick a constructor, so only the
            // HttpClient is passed in; GetRequiredService throws InvalidOperationException at
            // resolution time if no HttpClient is registered, and each resolution runs the factory
            // again because the lifetime is transient.
            services.AddTransient<IHttpService, HttpService>(a => new HttpService(a.GetRequiredService<HttpClient>()));
            // Registers IHttpContextAccessor as a singleton; its HttpContext property is null
            // whenever no HTTP request is in progress, so consumers have to handle that case.
            services.AddHttpContextAccessor();
            // Returning the same collection lets the caller chain the next registration method.
            return services;
        }

        /// <summary>
        /// Registers every view model as transient, so each component that injects one gets its own
        /// instance and view model state is never shared between pages or between two components on
        /// the same page.
        /// </summary>
        public static IServiceCollection AddViewModels(this IServiceCollection services)
        {
            // Resolving a view model also resolves its constructor dependencies, so each view
            // model's services must already be registered by AddServices or by a library call
            // before it is first requested.
            services.AddTransient<INewsViewModel, NewsViewModel>();
            services.AddTransient<INewsListViewModel, NewsListViewModel>();
            services.AddTransient<IRightPanelViewModel, RightPanelViewModel>();
            services.AddTransient<ICurrentUserViewModel, CurrentUserViewModel>();
            services.AddTransient<IPreferencesCenterViewModel, PreferencesCenterViewModel>();
            services.AddTransient<IPreferencesCenterGroupViewModel, PreferencesCenterGroupViewModel>();
            services.AddTransient<IPreferencesCenterNodeViewModel, PreferencesCenterNodeViewModel>();
            services.AddTransient<IPersonalInformationViewModel, PersonalInformationViewModel>();
            services.AddTransient<IContactInformationsViewModel, ContactInformationsViewModel>();
            services.AddTransient<IUsersListViewModel, UsersListViewModel>();
            services.AddTransient<ICreateUserViewModel, CreateUserViewModel>();
            services.AddTransient<IAddressViewModel, AddressViewModel>();
            services.AddTransient<ICompanyNameViewModel, CompanyNameViewModel>();
            services.AddTransient<IUserProfileViewModel, UserProfileViewModel>();
            services.AddTransient<IPasswordViewModel, PasswordViewModel>();
            services.AddTransient<IEmailViewModel, EmailViewModel>();
            services.AddTransient<IMobilePhoneViewModel, MobilePhoneViewModel>();
            services.AddTransient<INotificationWidgetViewModel, NotificationWidgetViewModel>();
            services.AddTransient<IClientsListViewModel, ClientsListViewModel>();
            services.AddTransient<IClientFoldersListViewModel, ClientFoldersListViewModel>();
            services.AddTransient<IExpertClientAssociationViewModel, ExpertClientAssociationViewModel>();
            services.AddTransient<ICreateFolderViewModel, CreateFolderViewModel>();
            services.AddTransient<IBillsListViewModel, BillsListViewModel>();
            services.AddTransient<IBankScheduleViewModel, BankScheduleViewModel>();
            services.AddTransient<ICreditListViewModel, CreditListViewModel>();
            services.AddTransient<IBillAddressViewModel, BillAddressViewModel>();
            services.AddTransient<IFolderListViewModel, FolderListViewModel>();
            services.AddTransient<ISaasCollaboratorListViewModel, SaasCollaboratorListViewModel>();
            services.AddTransient<IClientExpertAssociationViewModel, ClientExpertAssociationViewModel>();
            services.AddTransient<IClientRvdAssociationViewModel, ClientRvdAssociationViewModel>();
            services.AddTransient<IFolderDetailsViewModel, FolderDetailsViewModel>();
            services.AddTransient<IFolderCollabAssignViewModel, FolderCollabAssignViewModel>();
            services.AddTransient<IExpertAccessibleFoldersListViewModel, ExpertAccessibleFoldersListViewModel>();
            services.AddTransient<ISaasCollaboratorAssignViewModel, SaasCollaboratorAssignViewModel>();
            services.AddTransient<ISaasCollaboratorDetailsViewModel, SaasCollaboratorDetailsViewModel>();
            // The interface is written with its full namespace, which pins this registration to
            // the ConsoleSaas ICollabFolderAssignViewModel; components must inject that exact
            // type, or resolution fails because no other type of that name is mapped.
            services.AddTransient<Discovery.ViewModels.ViewModel.ConsoleSaas.CollabFolderAssignViewModel.ICollabFolderAssignViewModel, CollabFolderAssignViewModel>();
            // The three online backup view models are separate transients, so a list, its history
            // and its edit view each hold independent state even when shown at the same time.
            services.AddTransient<IOnlineBackupViewModel, OnlineBackupViewModel>();
            services.AddTransient<IOnlineBackupHistoryViewModel, OnlineBackupHistoryViewModel>();
            services.AddTransient<IOnlineBackupEditViewModel, OnlineBackupEditViewModel>();
            services.AddTransient<ITrialVersionsLicenceViewModel, TrialVersionsLicenceViewModel>();
            services.AddTransient<ITrialVersionsOnLineViewModel, TrialVersionsOnLineViewModel>();
            services.AddTransient<ISoftwareSetupViewModel, SoftwareSetupViewModel>();
            services.AddTransient<ISoftwareComponentViewModel, SoftwareComponentViewModel>();
            services.AddTransient<IManageSoftwareViewModel, ManageSoftwareViewModel>();
            services.AddTransient<IContactsViewModel, ContactsViewModel>();
            return services;
        }

        /// <summary>
        /// Registers custom authorization handlers, each under the shared IAuthorizationHandler
        /// service type.
        /// </summary>
        public static IServiceCollection AddAuthorizationHandlers(this IServiceCollection services)
        {
            // Repeated AddTransient calls for the same service type accumulate rather than
            // replace, so the authorization service resolves the whole set as
            // IEnumerable<IAuthorizationHandler> and invokes each handler on every authorization
            // check; a handler acts only on the requirement types it handles and leaves the rest
            // untouched.
            services.AddTransient<IAuthorizationHandler, IsAccountingAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, AccountingAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, ContactCheckAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, SaasExpertCheckAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, SaasRvdCheckAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, AdminCheckAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, NotAdministratedSaasClientAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, SaasCollaboratorListAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, BillInformationAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, BillPaymentModeAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, CreditInformationAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, BillingAddressAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, PersonalInformationsAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, FolderExpertListAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, MyfoldersAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, AutonomousOrMixteSaasClientCheckAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, AdministratedOrMixteSaasClientAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, MixteSaasClientAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, AutonomousSaasClientAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, AutonomousOrRvdClientAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, SaasExpertOrSaasRvdCheckAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, RvdCollabClientManagementAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, RvdCollabsExpertManagementAutorizationHandler>();
            services.AddTransient<IAuthorizationHandler, SaasConsoleAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, MyCollabTabAuthorizationHandler>();
            // Being transient, new handler instances are created each time the handler set is
            // resolved, so handlers cannot keep results from one authorization check to the next.
            services.AddTransient<IAuthorizationHandler, HubbixAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, HorizonAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, OnlineBackupAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, NotAdministratedOrExpiredExpertAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, MySoftwaresAndServicesAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, CustomerManagementAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, RvdOrExpertAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, JeDeclareAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, TechnicalSupportAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, ProspectAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, ClientAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, ProspectOrClientAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, TrialVersionsAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, RvdAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, ExpertAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, CodeOfTheDayAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, ClientDigitalTrainingAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, CommercialServiceBlocAccessAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, PartnershipBlocAccessAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, AssistanceBlocAccessAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, LeadsAccessAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, AmplifyAuthorizationHandler>();
            services.AddTransient<IAuthorizationHandler, FormationAuthorazitionHandler>();
            services.AddTransient<IAuthorizationHandler, ActivationAuthorizationHandler>();
            // Returns the collection so this call can end a chain started with AddServices or
            // AddViewModels.
            return services;
        }
    }
}
