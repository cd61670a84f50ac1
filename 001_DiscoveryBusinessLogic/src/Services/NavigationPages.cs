using System.Diagnostics.CodeAnalysis;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.BusinessLogic.Services
{
    /// <summary>
    /// Interface for pages with the possibility of appearing in breadcrumb
    /// </summary>
    /// <remarks>
    /// This interface must also inherit from <see cref="IViewModel"/>, otherwise it will not work
    /// </remarks>
    public interface IWithBreadcrumbPage
    {
        /// <summary>
        /// Navigation service
        /// </summary>
        INavigationService NavigationService { get; set; }

        /// <summary>
        /// Gets the url to this page
        /// </summary>
        /// <remarks>
        /// Can be a task or not. Uses a task in case parameterized URL requires asynchronous calculations
        /// </remarks>
        Task<string> Url { get; }

        /// <summary>
        /// Gets the title of the page
        /// </summary>
        /// <remarks>
        /// Can be a task or not. Uses a task in case title requires asynchronous calculations
        /// </remarks>
        Task<string> Title { get; }

        /// <summary>
        /// Gets the urls to pages that might be ancestors of this page in the breadcrumb
        /// </summary>
        /// <remarks>
        /// If the parent page in breadcrumb isn't one of the page listed by this method,
        /// the previous page will be removed from the breadcrumb by calling <see cref="SetupBreadcrumb"/>.
        /// <para>
        /// You don't need to list the parent page if it's the current page. Everything
        /// will be handled automatically.
        /// </para>
        /// </remarks>
        IEnumerable<string> AllowedAncestorUrls { get; }

        /// <summary>
        /// Adds the current page to the navigation history and checks if the breadcrumb
        /// should be modified
        /// </summary>
        /// <returns>A task</returns>
        async Task SetupBreadcrumb() => await NavigationService.PushBreadcrumbPage(this, false);

        /// <summary>
        /// Gets the node infos for the page in the breadcrumb prior to the current page
        /// </summary>
        /// <returns>A task</returns>
        async Task<BreadcrumbNode> GetPreviousPageInfo()
        {
            // The loop walks the breadcrumb from its newest entry back to its oldest. It finds
            // this page's own entry, then returns the entry just before it. For example, with
            // breadcrumb [A, B, C], calling this from B returns A. Calling it from A returns
            // default, because nothing precedes A.
            bool selectNode = false;
            for (int i = NavigationService.Breadcrumb.Count - 1; i >= 0; i--)
            {
                if (selectNode)
                {
                    return NavigationService.Breadcrumb[i];
                }

                // Url is awaited again on each pass, so an asynchronous Url is recomputed for
                // every node compared. Matching is exact string equality, so a URL differing only
                // in case or a trailing slash does not match.
                if (NavigationService.Breadcrumb[i].Url == await Url)
                {
                    // The flag is set rather than returning at once, so the next, older iteration
                    // returns the preceding node. If the match is the last node examined (index
                    // 0), the loop ends with the flag set and nothing returned.
                    selectNode = true;
                }
            }

            // This is reached when the page is not in the breadcrumb at all, or when it is the
            // first entry. In both cases callers receive default(BreadcrumbNode), which is null if
            // BreadcrumbNode is a reference type, and must handle that.
            return default;
        }
    }

    /// <summary>
    /// Supporting type for the LocationChanging event. Enables access to event-specific information.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class LocationChangingEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="requestedUrl">The new url</param>
        public LocationChangingEventArgs(string requestedUrl)
        {
            // RequestedUrl is fixed at construction. Handlers can only influence navigation
            // through StopPropagation.
            RequestedUrl = requestedUrl;
        }

        /// <summary>
        /// Gets the url that the browser will navigate to unless StopPropagation is set.
        /// </summary>
        public string RequestedUrl { get; }

        /// <summary>
        /// Gets or sets a flag to indicate whether location changing propagation should be prevented.
        /// </summary>
        public bool StopPropagation { get; set; }
    }

    /// <summary>
    /// A list of usable urls in the application
    /// </summary>
    public static class PageUrls
    {
        /// <summary>
        /// Home page
        /// </summary>
        public static string Home => "/";

        /// <summary>
        /// Base URL for user pages
        /// </summary>
        public static string MyAccount => "/mon-compte";

        /// <summary>
        /// Page Not found
        /// </summary>
        public static string NotFound => $"{MyAccount}/page-introuvable";

        /// <summary>
        /// Page Unauthorized
        /// </summary>
        public static string Unauthorized => $"{MyAccount}/acces-non-autorise";

        /// <summary>
        /// Page saas console
        /// </summary>
        public static string SaasConsole => "/administration-logiciels";

        /// <summary>
        /// Page user personal informations
        /// </summary>
        public static string PersonalInformations => $"{MyAccount}/informations-personnelles";

        /// <summary>
        /// Page user banking informations (bills and payment mode)
        /// </summary>
        public static string BillInformations => $"{MyAccount}/informations-facturation";

        /// <summary>
        /// Page Saas launcher
        /// </summary>
        public static string SaasLauncher => "/saas-launcher";

        /// <summary>
        /// Page my software and services
        /// </summary>
        public static string SoftwareAndService => "/logiciels-services";

        /// <summary>
        /// Customer management's page
        /// </summary>
        public static string CustomerManagement => "/clients/liste";

        /// <summary>
        /// Customer tags's page
        /// </summary>
        public static string CustomerTags => "/clients/tags";

        /// <summary>
        /// Page Activité
        /// </summary>
        public static string MyActivity => "/activite";

        /// <summary>
        /// Page Activité => support technique
        /// </summary>
        public static string TechnicalSupport => "/support-technique";

        /// <summary>
        /// Page sauvegardes en ligne
        /// </summary>
        public static string OnlineBackupBase => $"{SoftwareAndService}/sauvegarde-en-ligne";

        /// <summary>
        /// Page sauvegardes en ligne
        /// </summary>
        public static string OnlineBackup => $"{OnlineBackupBase}/sauvegardes";

        /// <summary>
        /// Page historique des sauvegardes
        /// </summary>
        public static string OnlineBackupHistory => $"{OnlineBackupBase}/historique";

        /// <summary>
        /// Page mes versions en essai
        /// </summary>
        public static string TrialVersionsBase => $"{SoftwareAndService}/mes-versions-essai";

        /// <summary>
        /// Page versions d'essai pour SaaS
        /// </summary>
        public static string TrialVersionsOnLine => $"{TrialVersionsBase}/saas";

        /// <summary>
        /// Page versions d'essai pour locales
        /// </summary>
        public static string TrialVersionsLicence => $"{TrialVersionsBase}/local";

        /// <summary>
        /// Page user Informations
        /// </summary>
        public static string PersonalInformationsInfos => $"{PersonalInformations}/infos";

        /// <summary>
        /// Page user preferences
        /// </summary>
        public static string PreferencesCenter => $"{PersonalInformations}/preferences";

        /// <summary>
        /// Page user profile
        /// </summary>
        public static string UserProfile => $"{PersonalInformations}/profil";

        /// <summary>
        /// Page users' management
        /// </summary>
        public static string Users => $"{MyAccount}/collaborateurs";

        /// <summary>
        /// Page user Informations
        /// </summary>
        public static string UsersPersonalInformationsInfos => $"{Users}/infos";

        /// <summary>
        /// Page user preferences
        /// </summary>
        public static string UsersPreferencesCenter => $"{Users}/preferences";

        /// <summary>
        /// Page user profile
        /// </summary>
        public static string UsersUserProfile => $"{Users}/profil";

        /// <summary>
        /// Bills page
        /// </summary>
        public static string Bills => $"{BillInformations}/factures";

        /// <summary>
        /// Credits page
        /// </summary>
        public static string Credits => $"{BillInformations}/avoirs";

        /// <summary>
        /// Payment mode page
        /// </summary>
        public static string PaymentMode => $"{BillInformations}/mode-paiement";

        /// <summary>
        /// Address page for user informations
        /// </summary>
        public static string BillAddress => $"{BillInformations}/adresse";

        /// <summary>
        /// Page user files
        /// </summary>
        public static string UserFiles => $"{SaasConsole}/files";

        /// <summary>
        /// Page user employees
        /// </summary>
        public static string UserEmployees => $"{SaasConsole}/employees";

        /// <summary>
        /// Page console des dossiers
        /// </summary>
        public static string Myfolders => $"{SaasConsole}/mes-dossiers";

        /// <summary>
        /// Page detail d'un dossier
        /// </summary>
        public static string FolderDetails => $"{Myfolders}/detail-dossier/{{0}}";

        /// <summary>
        /// Page rattachement des collaborateurs à un dossier
        /// </summary>
        public static string FolderAttributionCollabs => $"{FolderDetails}/attribution";

        /// <summary>
        /// Page dossier console experts
        /// </summary>
        public static string ExpertClientsList => $"{SaasConsole}/dossiers-clients";

        /// <summary>
        /// Detail client
        /// </summary>
        public static string ExpertClientsListDetailClient => $"{ExpertClientsList}/detail-client/{{0}}";

        /// <summary>
        /// Supervision : Detail d'un dossier
        /// </summary>
        public static string ExpertClientsListDetailDossier => $"{ExpertClientsListDetailClient}/dossier/{{1}}";

        /// <summary>
        /// Page rattachement collaborateur
        /// </summary>
        public static string ExpertClientsAttributionCollabs => $"{ExpertClientsListDetailDossier}/attribution";

        /// <summary>
        /// Page listant mes collaborateurs
        /// </summary>
        public static string MyCollabs => $"{SaasConsole}/mes-collaborateurs";

        /// <summary>
        /// Page supervision detail d'un collaborateur
        /// </summary>
        public static string MyCollabDetails => $"{MyCollabs}/detail-collaborateur/{{0}}";

        /// <summary>
        /// Page rattachement de dossier supervision
        /// </summary>
        public static string MyCollabsAttributionFolders => $"{MyCollabDetails}/attribution";

        /// <summary>
        /// Page listant tous les dossiers avec le possibiliée de les rattacher aux collaborateurs
        /// </summary>
        public static string FolderExpertList => $"{SaasConsole}/dossiers-expert";

        /// <summary>
        /// Page detail d'un dossier
        /// </summary>
        public static string FolderExpertDetailDossier => $"{FolderExpertList}/detail-dossier/{{0}}";

        /// <summary>
        /// Page rattachement de dossier expert
        /// </summary>
        public static string FolderExpertAttributionCollabs => $"{FolderExpertDetailDossier}/attribution";

        /// <summary>
        /// Page Base principale des logiciel et services
        /// </summary>
        public static string MySoftwaresAndServicesBase => $"{SoftwareAndService}/mes-logiciels";

        /// <summary>
        /// Page Mes logiciels
        /// </summary>
        public static string MySoftwaresAndServices => MySoftwaresAndServicesBase ?? "";

        /// <summary>
        /// Page du détail d'un logiciel
        /// </summary>
        public static string MySoftwareDetail => $"{MySoftwaresAndServicesBase}/detail-logiciel/{{0}}";

        /// <summary>
        /// Base Page Gestion des clients
        /// </summary>
        public static string CustomerManagementDetailBase => $"{CustomerManagement}/detail-client";

        /// <summary>
        /// Gestion des clients => Fiche client => Logiciels et Services
        /// </summary>
        public static string CustomerManagementDetailSoftwares => $"{CustomerManagementDetailBase}/logiciels-et-services/{{0}}";

        /// <summary>
        /// Gestion des clients => Fiche client => Informations
        /// </summary>
        public static string CustomerManagementDetailInformations => $"{CustomerManagementDetailBase}/informations/{{0}}";


        /// <summary>
        /// Gestion des clients => Fiche client => Versions d'essai
        /// </summary>
        public static string CustomerManagementDetailTrialVersions => $"{CustomerManagementDetailBase}/versions-essai/{{0}}";

        /// <summary>
        /// Page Event
        /// </summary>
        public static string Evenement => "/evenement";

        /// <summary>
        /// Page Ressource => Zone => Evenement
        /// </summary>
        public static string RessourcesEvenement => $"{"/ressources/evenements"}";

        /// <summary>
        /// Page Activité => Zone => Evenement
        /// </summary>
        public static string ActiviteEvenement => $"{"/activite/evenements"}";

        /// <summary>
        /// Page Activité => mes statistiques
        /// </summary>
        public static string MyStatistics => $"{MyActivity}/mes-statistiques";

        /// <summary>
        /// Page Activité => mes contacts
        /// </summary>
        public static string PrescriberContacts => $"{MyActivity}/mes-contacts";

        /// <summary>
        /// Page Mes logiciels => Je déclare
        /// </summary>
        public static string JeDeclare => $"{MySoftwaresAndServicesBase}/privivan-teledeclaration-je-declare";

        /// <summary>
        /// Composant Activation wizard
        /// </summary>
        public static string ComponentsActivationWizard => $"components/activation-wizard-modal";

        /// <summary>
        /// Page Support technique => Ma demande d'activation
        /// </summary>
        public static string TechnicalSupportActivation => $"{TechnicalSupport}/activation";

        /// <summary>
        /// Page Support technique => Code du jour
        /// </summary>
        public static string TechnicalSupportCodeOfTheDay => $"{TechnicalSupport}/code-du-jour";

        /// <summary>
        /// Page Support technique => Assistance contact
        /// </summary>
        public static string TechnicalSupportPrescriberAssistance => $"{TechnicalSupport}/PrescriberAssistance";

        /// <summary>
        /// Page "Assistance" => "Mes Contacts"
        /// </summary>
        public static string ClientContacts => "/assistance/ClientContacts";

        /// <summary>
        /// Page "Assistance" => "Outils de migration"
        /// </summary>
        public static string MigrationTools => $"/assistance/MigrationTools";

        /// <summary>
        /// Page article
        /// </summary>
        public static string Article => "/article";

        /// <summary>
        /// Page article => la base des formations
        /// </summary>
        public static string ArticleFormation => $"{Article}/formations";

        /// <summary>
        /// Page Formation => Catalogue
        /// </summary>
        public static string FormationCatalogue => $"{ArticleFormation}/catalogue";

        /// <summary>
        /// Page Formation => Webdemos
        /// </summary>
        public static string FormationWebDemo => $"{ArticleFormation}/web-demos";

        /// <summary>
        /// Page Support technique
        /// </summary>
        public static string ArticleSupportTechnique => $"{Article}/support-technique";

        /// <summary>
        /// Page Support technique => AssistanceMigration
        /// </summary>
        public static string SupportTechniqueMigration => $"{ArticleSupportTechnique}/migration";

        /// <summary>
        /// Page Support Tech Assistance => MigrationApiRest
        /// </summary>
        public static string SupportTechniqueApiRest => $"{ArticleSupportTechnique}/api-rest";

        /// <summary>
        /// Page Ressource
        /// </summary>
        public static string ArticleRessources => $"{Article}/ressources";

        /// <summary>
        /// Page Ressources => Informations logiciels
        /// </summary>
        public static string RessourcesBaseInfoLogiciel => $"{ArticleRessources}/infos-logiciels";

        /// <summary>
        /// Page Ressources => Informations logiciels pour les revendeurs
        /// </summary>
        public static string RessourcesRvdInfoLogiciel => $"{ArticleRessources}/infos-logiciels-partenaires-legalite";

        /// <summary>
        /// Page Ressources => Informations logiciels pour les experts comptable
        /// </summary>
        public static string RessourcesExpertInfoLogiciel => $"{ArticleRessources}/infos-logiciels-expert-comptable-legalite";

        /// <summary>
        /// Page Ressources => Commerciales et marketing
        /// </summary>
        public static string RessourcesCommercialesMarketing => $"{ArticleRessources}/commerciales-marketing";

        /// <summary>
        /// Page Ressources => Commerciales revendeurs
        /// </summary>
        public static string RessourcesBaseCommerciales => $"{ArticleRessources}/commerciales-partenaires";

        /// <summary>
        /// Page Ressources => Commerciales revendeurs => Tarifs et remises
        /// </summary>
        public static string RessourcesCommerciales => $"{ArticleRessources}/commerciales-partenaires-tarifs-remises";

        /// <summary>
        /// Page Ressources => Outils marketing
        /// </summary>
        public static string RessourcesOutilsMarketing => $"{ArticleRessources}/outils-marketing";

        /// <summary>
        /// Page Article activite
        /// </summary>
        public static string ArticleActivite => $"{Article}/activite";

        /// <summary>
        /// Page Article activite => Certifications
        /// </summary>
        public static string ActiviteCertification => $"{ArticleActivite}/certifications";

        /// <summary>
        /// Page Article activite => Base accompagnement
        /// </summary>
        public static string ActiviteBaseAccompagnement => $"{ArticleActivite}/accompagnement";

        /// <summary>
        /// Page Article activite => Accompagnement
        /// </summary>
        public static string ActiviteAccompagnement => $"{ArticleActivite}/accompagnement-privivan";

        /// <summary>
        /// Page Article activite => Trophées
        /// </summary>
        public static string ActiviteTrophees => $"{ArticleActivite}/trophees";

        /// <summary>
        /// Page Article logiciels services
        /// </summary>
        public static string SoftwareAndServices => $"{Article}/logiciels-services";

        /// <summary>
        /// Page Article logiciels services => Parrainage
        /// </summary>
        public static string Amplify => $"{SoftwareAndServices}/parrainage";

        /// <summary>
        /// Page Article activite => Programme de parrainage
        /// </summary>
        public static string SponsorshipProgram => $"{ArticleActivite}/programme-parrainage";

        /// <summary>
        /// Page pour tester les logiciels en mode Saas
        /// </summary>
        /// <returns> page for testing SaaS software </returns>
        public static string ProspectsTrials => "prospects/versions-essai";

        /// <summary>
        /// Used to redirect to esaas for a software
        /// </summary>
        public static string SoftwaresUpload => "SoftwaresUpload";

        /// <summary>
        /// Used to redirect to esaas webinar page
        /// </summary>
        public static string RetailerWebinars => "RetailerWebinars";

        /// <summary>
        /// Used to redirect to esaas client news page
        /// </summary>
        public static string ClientNews => "ClientNews";

        /// <summary>
        /// Used to redirect to esaas contact page
        /// </summary>
        public static string ProspectContact => "ProspectContact";

        /// <summary>
        /// Used to redirect to esaas elearning training page
        /// </summary>
        public static string Elearning => "formations/e-learning";

        /// <summary>
        /// Page télécharger les logiciels
        /// </summary>
        public static string DownloadSoftware => $"/telechargements-logiciels";

        /// <summary>
        /// Page Ressources => Contacts
        /// </summary>
        public static string RessourcesContacts => $"/ressources/contacts";

        /// <summary>
        /// Page Support technique => Assistance
        /// </summary>
        public static string SupportTechAssistanceContacts => $"{TechnicalSupport}/assistance";

        /// <summary>
        /// Page Assistance => Assistance
        /// </summary>
        public static string AssistanceContacts => $"/assistance/contacts";

        /// <summary>
        /// Page Activité => contacts
        /// </summary>
        public static string ActiviteContacts => $"{MyActivity}/contacts";
    }
}
