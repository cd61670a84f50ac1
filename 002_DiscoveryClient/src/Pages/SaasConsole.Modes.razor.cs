/*
 * Runs the software-administration console page, which serves every listed route and works out
 * what to show from the current URL each time parameters are set. OnInitialized defaults experts
 * to the expert-folder section. OnParametersSetAsync rebuilds the breadcrumb, reads the view mode
 * from the query string and matches the path to a section. It then loads the matching details
 * through SetParameters or SetCollabParameters, depending on route values and whether the URL ends
 * with "/attribution". The loaded dossier, folder and collaborator details are shared state:
 * breadcrumb labels read them, and the callbacks use them to close or hide child popups.
 */
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.CommonModal;
using Discovery.Client.Components.ConsoleSaas.DossierDetails;
using Discovery.Client.Components.ConsoleSaas.FolderCollabAssign;
using Discovery.Client.Components.ConsoleSaas.FolderDetails;
using Discovery.Client.Components.ConsoleSaas.SaasCollaborator;
using Discovery.Client.Components.Permissions;
using Discovery.Client.Components.Users;
using Discovery.Client.Services;
using Privivan.Common;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Pages
{
    [Route("/administration-logiciels/")]
    [Route("/administration-logiciels/dossiers-clients")]
    [Route("/administration-logiciels/dossiers-clients/detail-client/{PcfCodeClient}")]
    [Route("/administration-logiciels/dossiers-clients/detail-client/{PcfCodeClient}/dossier/{Id}")]
    [Route("/administration-logiciels/dossiers-clients/detail-client/{PcfCodeClient}/dossier/{Id}/attribution")]
    [Route("/administration-logiciels/mes-dossiers")]
    [Route("/administration-logiciels/mes-dossiers/detail-dossier/{Id}")]
    [Route("/administration-logiciels/mes-dossiers/detail-dossier/{Id}/attribution")]
    [Route("/administration-logiciels/mes-collaborateurs")]
    [Route("/administration-logiciels/mes-collaborateurs/detail-collaborateur/{Email}")]
    [Route("/administration-logiciels/mes-collaborateurs/detail-collaborateur/{Email}/attribution")]
    [Route("/administration-logiciels/dossiers-expert")]
    [Route("/administration-logiciels/dossiers-expert/detail-dossier/{Id}")]
    [Route("/administration-logiciels/dossiers-expert/detail-dossier/{Id}/attribution")]
    public partial class SaasConsole : ComponentBase, IWithHeaderPage, IWithBreadcrumbPage
    {
        [Inject]
        public IStringLocalizer<Common> Loc { get; set; }


        #region Properties

        //ExpertConsole
        public bool IsExpert { get; set; }
        /// <summary>
        /// Rebuilt from scratch on every parameter set, so entries never carry over between
        /// navigations.
        /// </summary>
        public IBreadcrumb? Breadcrumb { get; set; }
        /// <summary>
        /// Only changed when the path matches a section exactly, or by OnInitialized for experts,
        /// so on a detail route it keeps its previous value.
        /// </summary>
        public SaasConsoleMode Mode { get; set; }
        public FolderSaasConsoleMode FolderMode { get; set; }
        public FolderExpertConsoleMode FolderExpertMode { get; set; }
        public FolderDetailMode FolderDetailMode { get; set; }
        /// <summary>
        /// Set to true only by the client-folder View load in SetParameters; nothing in this page
        /// sets it back.
        /// </summary>
        public bool IsDossierDetailsClient { get; set; }
        public ConsoleControlMode ConsoleControlMode { get; set; }
        /// <summary>
        /// Filled by SetParameters or SetCollabParameters and null until then; callbacks and
        /// breadcrumb labels read them, so they rely on that load having happened first.
        /// </summary>
        DossierDetails _myDossierDetails;
        FolderDetails _myFolderDetails;
        CollabDetails _myCollabDetails;
        /// <summary>
        /// Bound from the route, but loading overwrites it with the loaded email, or with a first
        /// name and surname in the client-folder View case. The breadcrumb then shows that value.
        /// </summary>
        [Parameter]
        public string Email { get; set; }
        [Parameter]
        public string PcfCodeClient { get; set; }
        [Parameter]
        public string Id { get; set; }
        public bool IsMyCollabs { get; set; }
        public bool IsRefreshingFolders { get; set; }
        /// <summary>
        /// Email escaped once by SetCollabParameters; SetCollab escapes it again to build a route,
        /// so it must have been set before SetCollab runs.
        /// </summary>
        string _lastEmailEncoded;


        #endregion Properties

        #region Callback

        /// <summary>
        /// The tuple holds the owner name, accounting folder and rejected email; the owner name
        /// fills the message and the email fills the error label. The collaborator details'
        /// popup-hide handler is passed as the follow-up. The three handlers below differ only in
        /// which child's handler they pass.
        /// </summary>
        private async Task OnEmailAlreadyInUseCollab((string,string, string) userInformations)
        {
            var (ownerName, accountingFolder, errorEmail) = userInformations;
            await WithConfirmation(_simpleModal.Options.Primary((Loc["UserModelEmailAlreadyUsedMessage"], ownerName), Loc["ErrorLabel", errorEmail]), _myCollabDetails.OnCreateUserPopupHide);
        }        
        private async Task OnEmailAlreadyInUseFolder((string,string, string) userInformations)
        {
            var (ownerName, accountingFolder, errorEmail) = userInformations;
            await WithConfirmation(_simpleModal.Options.Primary((Loc["UserModelEmailAlreadyUsedMessage"], ownerName), Loc["ErrorLabel", errorEmail]), _myFolderDetails.OnCreateUserPopupHide);
        }
        
        private async Task OnEmailAlreadyInUse((string,string, string) userInformations)
        {
            var (ownerName, accountingFolder, errorEmail) = userInformations;
            await WithConfirmation(_simpleModal.Options.Primary((Loc["UserModelEmailAlreadyUsedMessage"], ownerName), Loc["ErrorLabel", errorEmail]), _myDossierDetails.OnCreateUserPopupHide);
        }

        private async Task OnEmailAlreadyInUseAssign((string,string, string) userInformations)
        {
            var (ownerName, accountingFolder, errorEmail) = userInformations;
            await WithConfirmation(_simpleModal.Options.Primary((Loc["UserModelEmailAlreadyUsedMessage"], ownerName), Loc["ErrorLabel", errorEmail]), _folderCollabAssign.OnCreateUserPopupHide);
        }

        /// <summary>
        /// Scrolls to the first validation error before closing the assignment component's
        /// create-user popup.
        /// </summary>
        private async Task OnUserAssignCreated(UserModel userModel)
        {
            await _errorScrollerHandle.ScrollToFirstError();
            await _folderCollabAssign.OnCloseUserCreatePopup();
        }

    private async Task OnUserCreated(UserModel userModel)
    {
        await _errorScrollerHandle.ScrollToFirstError();
        await _myDossierDetails.OnCloseUserCreatePopup();
    }

    /// <summary>
    /// Reloads the collaborator list so changes made in the child show up.
    /// </summary>
    private async Task OnCallaboratorManaged()
    {
        await _saasCollaboratorList.LoadData();
    }

    private async Task OnUserFoldersCreated(UserModel userModel)
    {
        await _errorScrollerHandle.ScrollToFirstError();
        await _myFolderDetails.OnCloseUserCreatePopup();
    }
    #endregion CallBack

    #region Methods

    /// <summary>
    /// Runs before the first parameter pass, so experts start in the expert-folder section unless
    /// the path later picks another.
    /// </summary>
    protected override void OnInitialized()
    {
        IsExpert = HelperConsoles.IsExpert(NavigationManager, HelperConsoles.Mode.SAAS);
        if (IsExpert)
        {
            Mode = SaasConsoleMode.ExpertFolder;
        }
    }

    /// <summary>
    /// Registration happens only on the first render, so later re-renders do not register the page
    /// again.
    /// </summary>
    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            RegisterServices(this);
        }
    }

    /// <summary>
    /// Called on every navigation between the routes, because they all resolve to this same
    /// component.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        Uri uri = new Uri(NavigationManager.Uri);
        Breadcrumb = new Breadcrumb(Common.ResourceManager);
        // Every branch starts from the "MyFolders" root; section branches below add their own
        // first entry and remove this one.
        Breadcrumb.Add(SaasConsoleLocalizer["MyFolders"], NavigationHelper.AdminRoot.My);
        ClearOrCreateListModeQueryParam(uri);
      // If the query has no such key, ConsoleControlMode keeps its previous value.
      if (QueryParameters.TryGetValue(nameof(ConsoleControlMode), out var viewMode))
            ConsoleControlMode = viewMode.ToEnum<ConsoleControlMode>();

        // Compares the lowercased path plus query string to each constant, so only an exact match
        // changes Mode.
        switch (uri.PathAndQuery.ToLower())
        {
            case NavigationHelper.AdminRoot.MyFolders:
                Mode = SaasConsoleMode.Folder;
                break;
            case NavigationHelper.AdminRoot.ClientFolders:
                Mode = SaasConsoleMode.ClientFolder;
                Breadcrumb.AddFirst(SaasConsoleLocalizer["ClientFolders"], NavigationHelper.AdminRoot.ClientFolders, _canAccessConsole);
                Breadcrumb.Remove(SaasConsoleLocalizer["MyFolders"]);
                break;
            case NavigationHelper.AdminRoot.MyCollaborators:
                Mode = SaasConsoleMode.MyCollaborator;
                Breadcrumb.AddFirst(SaasConsoleLocalizer["MyCollaboratorsTitle"], NavigationHelper.AdminRoot.MyCollaborators);
                Breadcrumb.Remove(SaasConsoleLocalizer["MyFolders"]);
                break;
            case NavigationHelper.AdminRoot.ExpertFolders:
                Mode = SaasConsoleMode.ExpertFolder;
                Breadcrumb.AddFirst(SaasConsoleLocalizer["ExpertFolders"], NavigationHelper.AdminRoot.ExpertFolders);
                Breadcrumb.Remove(SaasConsoleLocalizer["MyFolders"]);
                break;
        }
        // For a client folder the argument is used only by the Attribute case; the other cases
        // load by Id.
        if (Mode == SaasConsoleMode.ClientFolder)
        {          
            await SetParameters(PcfCodeClient);
            var permission = _permissionService.FilterExpertsPermissions(BatchSets.Console);
            // Access is checked against the console permission set, filtered to experts, for this
            // client code.
            if (new PermissionBaseAuthorizeView(permission, PcfCodeClient).CanAccessThisPage())
            {
                //On désactive l'onglet client pour un collab de dossier client (le comptable)
                Breadcrumb.Remove(SaasConsoleLocalizer["ClientFolders"]);
                Breadcrumb.Remove(SaasConsoleLocalizer["ExpertFolders"]);
            
                if (!String.IsNullOrEmpty(Id))
                {
                    if (NavigationManager.Uri.EndsWith("/attribution"))
                    {
                        // On attribution routes, the folder entry is added without the access
                        // flag, and the appointment label becomes the active entry.
                        Breadcrumb.Add($@"{SaasConsoleLocalizer["Folder"]}:  {Email}", NavigationHelper.AdminRoot.ClientFolders);
                        Breadcrumb.AddActive($@"{Loc["UserModelAppointCollaboratorMessage"]}");
                    }
                    else
                    {
                        Breadcrumb.Add($@"{SaasConsoleLocalizer["Folder"]}:  {Email}", NavigationHelper.AdminRoot.ClientFolders, _canAccessConsole);
                    }
                }
            }
        }
        else if (Mode == SaasConsoleMode.MyCollaborator)
        {
            if (!String.IsNullOrEmpty(Email))
            {
                if (NavigationManager.Uri.EndsWith("/attribution"))
                {
                    // On the attribution route the collaborator list is refreshed instead of
                    // loading details. The active entry is the description of the current
                    // FolderMode.
                    await _saasCollaboratorList.RefreshAsync();
                    Breadcrumb.Add($@"{SaasConsoleLocalizer["ManagedFolders"]} : {Email}", NavigationHelper.AdminRoot.MyCollaborators);
                    Breadcrumb.AddActive($@"{HAssociate.GetDescription(FolderMode)}");
                }
                else
                {
                    // Loads the collaborator and replaces Email with the loaded address before it
                    // goes into the breadcrumb.
                    await SetCollabParameters(Email);
                    Breadcrumb.Add($@"{SaasConsoleLocalizer["CollaboratorTitle"]}:  {Email}", NavigationHelper.AdminRoot.MyCollaborators, _canAccessConsole);
                }
            }
        }
        else
        {
            // Refresh here relies on _myDossierDetails, which SetParameters loads only when
            // FolderMode is Dossier.
            if (Mode==SaasConsoleMode.Folder && !string.IsNullOrEmpty(Id) && NavigationManager.Uri.EndsWith("/attribution"))
            {
                await SetParameters(Id);
                await _myDossierDetails.Refresh();
                Breadcrumb.Add($@"{SaasConsoleLocalizer["MyFolders"]}", NavigationHelper.AdminRoot.MyFolders);
                Breadcrumb.AddActive($@"{HAssociate.GetDescription(FolderDetailMode)} : {_myDossierDetails.PcfEmail}");
            }
            else if (Mode==SaasConsoleMode.ExpertFolder && !string.IsNullOrEmpty(Id) && NavigationManager.Uri.EndsWith("/attribution"))
            {
                await SetParameters(Id);
                await _myFolderDetails.Refresh();
                Breadcrumb.Add(SaasConsoleLocalizer["ExpertFolders"], NavigationHelper.AdminRoot.ExpertFolders);
                Breadcrumb.AddActive($@"{HAssociate.GetDescription(FolderDetailMode)} : {_myFolderDetails.PcfEmail}");
            }
            else if (Mode == SaasConsoleMode.Folder && !string.IsNullOrEmpty(Id))
            {
                // Overwrites the view mode only when the query supplies one, reusing the variable
                // declared by the earlier TryGetValue.
                QueryParameters.TryGetValue(nameof(ConsoleControlMode), out viewMode);
                if (viewMode is not null)
                    ConsoleControlMode = viewMode.ToEnum<ConsoleControlMode>();
                await SetParameters(Id);
                Breadcrumb.Add($@"{SaasConsoleLocalizer["MyFolders"]}", NavigationHelper.AdminRoot.MyFolders, _canAccessConsole);
                // The email shown comes from the dossier details when FolderMode is Dossier and
                // from the folder details otherwise, matching what SetParameters loaded.
                Breadcrumb.AddActive($@"{HAssociate.GetDescription(FolderDetailMode)} : {(FolderMode == FolderSaasConsoleMode.Dossier ? _myDossierDetails.PcfEmail : _myFolderDetails.PcfEmail)}");
            }

            else if (Mode == SaasConsoleMode.ExpertFolder && !string.IsNullOrEmpty(Id))
            {
                QueryParameters.TryGetValue(nameof(ConsoleControlMode), out viewMode);
                if (viewMode is not null)
                    ConsoleControlMode = viewMode.ToEnum<ConsoleControlMode>();
                await SetParameters(Id);
                Breadcrumb.Add(SaasConsoleLocalizer["ExpertFolders"], NavigationHelper.AdminRoot.ExpertFolders, _canAccessConsole);
                Breadcrumb.AddActive($@"{HAssociate.GetDescription(FolderDetailMode)} : {_myFolderDetails.PcfEmail}");
            }
        }

        await base.OnParametersSetAsync();
    }

    /// <summary>
    /// Picks what to load first from Mode, then from ConsoleControlMode or FolderMode. If no inner
    /// case matches, nothing is loaded and Email and Id stay as they were.
    /// </summary>
    private async Task SetParameters(string arg)
    {
        switch (Mode)
        {
            case SaasConsoleMode.ClientFolder:
            FolderClientDossierSummary _folder = null;
            switch (ConsoleControlMode)
            {
                case ConsoleControlMode.View:
                    // In View, data is loaded only for the client-dossier-details sub-mode, and by
                    // Id rather than by the argument.
                    if (FolderMode==FolderSaasConsoleMode.DossierDetailsClient)
                    {
                        _folder = await _folderRestService.GetClientFolderInformation(Id);
                        // Email here holds a display name, for example "Marie Durand", and that
                        // name ends up in the breadcrumb.
                        Email = $@"{_folder.FirstName} {_folder.Name}";
                        PcfCodeClient = _folder.PcfCodeClient;
                        IsDossierDetailsClient = true;
                    }
                    break;
                case ConsoleControlMode.TableView:
                    _folder = await _folderRestService.GetFolderClient(Id);
                    Email = _folder.Email;
                    PcfCodeClient = _folder.PcfCodeClient;
                    FolderMode = FolderSaasConsoleMode.ClientFolderDossierDetails;
                    break;
                case ConsoleControlMode.Attribute:
                    // Attribute loads by the argument and then navigates to the attribution route
                    // built from the loaded client code and folder id, without a full page reload.
                    _folder = await _folderRestService.GetFolderClient(arg);
                    Email = _folder.Email;
                    Id = _folder.Id;
                    PcfCodeClient = _folder.PcfCodeClient;
                    FolderMode = FolderSaasConsoleMode.ClientFolderDossierDetails;
                    NavigationManager.NavigateTo(Id==null ?
                        NavigationHelper.AdminRoot.Make(FolderClientDossierAttribution, _folder.PcfCodeClient, _folder.Id) : (NavigationHelper.AdminRoot.Make(FolderClientDossierAttribution, _folder.PcfCodeClient, Id)), false);
                    break;
            }
            break;
            case SaasConsoleMode.Folder:
                switch (FolderMode)
                {
                    // The client-dossier-details sub-mode loads nothing in this section; any
                    // FolderMode not handled here throws.
                    case FolderSaasConsoleMode.DossierDetailsClient:
                        break;
                    case FolderSaasConsoleMode.Dossier:
                        _myDossierDetails = await DossierDetails.CreateFromDossier(arg, _serviceProvider);
                        Email = _myDossierDetails.PcfEmail;
                        Id = arg;
                        break;
                    case FolderSaasConsoleMode.Folder:
                        _myFolderDetails = await FolderDetails.CreateFromFolder(arg, _serviceProvider);
                        Email = _myFolderDetails.PcfEmail;
                        Id = arg;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                break;
            case SaasConsoleMode.MyCollaborator:
                switch (FolderMode)
                {
                    case FolderSaasConsoleMode.DossierDetailsClient:
                        break;
                    case FolderSaasConsoleMode.Collab:
                        // In the collaborator section only the Collab sub-mode loads; Id comes
                        // from the loaded details rather than the argument.
                        _myCollabDetails = await CollabDetails.CreateFromFolderCollab(arg, _serviceProvider);
                        Email = _myCollabDetails.PcfEmail;
                        Id = _myCollabDetails.Id;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                break;
            case SaasConsoleMode.ExpertFolder:
                // The expert section always loads folder details, whatever FolderMode is.
                _myFolderDetails = await FolderDetails.CreateFromFolder(arg, _serviceProvider);
                Email = _myFolderDetails.PcfEmail;
                Id = arg;
                break;
        }
    }

    /// <summary>
    /// Chooses the attribution route when access is granted and the details route otherwise. The
    /// stored value is escaped a second time, so "@" (already "%40") becomes "%2540" in the route.
    /// </summary>
    private void SetCollab(bool canAccess)
    {
        FolderMode = FolderSaasConsoleMode.Collab;
        NavigationManager.NavigateTo(
            canAccess ? NavigationHelper.AdminRoot.Make(MyCollaboratorsAttribution, Uri.EscapeDataString(_lastEmailEncoded)) : NavigationHelper.AdminRoot.Make(
                MyCollaboratorsDetails, Uri.EscapeDataString(_lastEmailEncoded)), false);
    }

    private async Task SetCollabParameters(string arg)
    {
        if (arg.Contains("%"))
            arg = Uri.UnescapeDataString(arg);

        _myCollabDetails = await CollabDetails.CreateFromFolderCollab(arg, _serviceProvider);
        Email = _myCollabDetails.PcfEmail;
        Id = _myCollabDetails.Id;
        _lastEmailEncoded = Uri.EscapeDataString(Email);
        // After loading, the page shows the collaborator in View mode under the Collab sub-mode.
        ConsoleControlMode = ConsoleControlMode.View;
        FolderMode = FolderSaasConsoleMode.Collab;
    }

    /// <summary>
    /// Returns the identity held by the authentication state as it is, without reloading it.
    /// </summary>
    public Whoami GetWhoamiInformation()
    {
        return _authenticationState.Whoami;
    }
    #endregion Methods
}
}
