/*
 * Provides a Blazor page for giving collaborators access to one folder by dragging them between
 * three lists. The lists hold licensed collaborators without folder access, collaborators without
 * this licence, and collaborators with folder access. Route parameters are copied into the view
 * model first, and the remaining licence places are computed once the base initialization has
 * finished. A DnDOrchestrateur then hosts the three DnDList components, each filtered by one of
 * the predicate methods. Drops toggle entries in Actions. Validating sends the association and
 * dissociation emails to the view model and navigates back. NumberLicensePlaces is shared by
 * OnParametersSet, the predicates and ResfreshText, which writes the counter into the orchestrator
 * captured during rendering.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Models.DragAndDrop;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Buttons;
using Discovery.Client.Components.DragAndDrop;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Components.UserInformations.PersonalInformations;
using Discovery.Client.Components.Users;
using Discovery.Client.Extensions;
using Discovery.Client.Pages;
using Discovery.Client.Shared;
using Discovery.Dto.Saas;
using Discovery.ViewModels.ViewModel;
using Privivan.Blazor.Components.CallToAction;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.ConsoleSaas.FolderCollabAssign
{
    public partial class FolderCollabAssign : ViewBase<IFolderCollabAssignViewModel, FolderDetailsModel>, IWithBreadcrumbPage
    {
        /// <summary>
        /// Attribute name added without a value to every element emitted by BuildRenderTree so that
        /// the component's scoped styles match them.
        /// </summary>
        private const string CssScope = "b-3nsbwhzdh0";

        /// <summary>
        /// Built from the predicate names through InputHelper.CreateId. Each id is given to one
        /// DnDList and is later used to find that list among drop.Childrens.
        /// </summary>
        readonly string _firstListId = InputHelper.CreateId(nameof(HasLicenceAccessFilter));
        /// <summary>
        /// Id of the list without this licence. ResfreshText writes the counter text to it, and
        /// AddCollaborator drops newly created users into it.
        /// </summary>
        readonly string _secondListId = InputHelper.CreateId(nameof(HasNotThisLicence));
        readonly string _thirdListId = InputHelper.CreateId(nameof(CanAccessFolder));
        /// <summary>
        /// The enum names are stored as strings because DnDAction.Action is compared with them
        /// through Equals in OnParametersSet and OnValidate.
        /// </summary>
        readonly string _dissociation = AssignmentsActions.Dissociation.ToString();
        readonly string _association = AssignmentsActions.Association.ToString();

        /// <summary>
        /// On mobile, the add-user form is opened and closed through this menu instead of a modal.
        /// </summary>
        private NavMenuMobile _navMenuMobile;

        /// <summary>
        /// Kept as a string. It is parsed into ViewModel.FolderId in OnInitializedAsync but
        /// formatted into URLs unchanged.
        /// </summary>
        [Parameter]
        public string FolderId { get; set; }

        /// <summary>
        /// When true, the page uses the expert-client URLs, shows the company and management rows,
        /// and changes titles, naming and the add button.
        /// </summary>
        [Parameter]
        public bool IsClientFolder { get; set; }

        /// <summary>
        /// Copied to ViewModel.IsMyCollabs. It also drives the title, the naming, the add button
        /// and isExpertView.
        /// </summary>
        [Parameter]
        public bool IsOwnCollabs { get; set; }

        [Parameter]
        public bool IsExpertManagement { get; set; }

        /// <summary>
        /// Consulted by NavigateToNextPage only when IsClientFolder is false, to return to the
        /// expert folder detail page.
        /// </summary>
        [Parameter]
        public bool OnFolderExpertDetailDossierPageUrl { get; set; }

        /// <summary>
        /// Content rendered inside the create-user modal that OnAddCollaboratorClick opens.
        /// </summary>
        [Parameter]
        public RenderFragment<IModalOptions>? AddUserTemplate { get; set; }

        /// <summary>
        /// Formatted into the client-folder URLs, and copied to the view model only when it is
        /// non-empty.
        /// </summary>
        [Parameter]
        public string ClientPcfCode { get; set; }

        /// <summary>
        /// Source of most texts on this page. The other localizers reuse texts defined for related
        /// components.
        /// </summary>
        [Inject]
        private IStringLocalizer<FolderCollabAssign>? Loc { get; set; }

        [Inject]
        private IStringLocalizer<PersonalInformation> PersonalInfoLoc { get; set; }

        [Inject]
        private IStringLocalizer<UsersList>? UsersListLoc { get; set; }

        [Inject]
        private IStringLocalizer<Discovery.Client.Pages.UserInformations> UserInfoLoc { get; set; }

        [Inject]
        private IStringLocalizer<ConsoleSaas.FolderDetails.FolderDetails>? FolderDetailsLoc { get; set; }

        /// <summary>
        /// Shows the create-user modal, the unsaved-input warning, and the success and warning
        /// popups.
        /// </summary>
        [Inject]
        private IModalService? ModalService { get; set; }

        /// <summary>
        /// Used by NavigateToNextPage to leave the page after cancel or a successful save.
        /// </summary>
        [Inject]
        private NavigationManager? nav { get; set; }

        [Inject]
        public INavigationService? NavigationService { get; set; }



        /// <summary>
        /// Re-evaluated on every render, so the title follows the current tier and parameters.
        /// </summary>
        private string _dragAndDropTitle => DragAndDropTitleFunc();

        /// <summary>
        /// Each list title and description has an expert and a user variant chosen by
        /// IsExpertNaming.
        /// </summary>
        private string _firstListTitle => IsExpertNaming() ? Loc!["ActiveExpertListTitle"] : Loc!["ActiveUserListTitle"];
        private string _secondListTitle => IsExpertNaming() ? Loc!["InactiveExpertListTitle"] : Loc!["InactiveUserListTitle"];
        private string _thirdListTitle => IsExpertNaming() ? Loc!["ExpertWithAccessToSoftwareListTitle"] : Loc!["UserWithAccessToSoftwareListTitle"];

        private string _firstListDescription => IsExpertNaming() ? Loc!["ActiveExpertListDescription"] : Loc!["ActiveUserListDescription"];
        private string _secondListDescription => IsExpertNaming() ? Loc!["InactiveExpertListDescription"] : Loc!["InactiveUserListDescription"];
        /// <summary>
        /// The localized description holds a placeholder that receives the folder label.
        /// </summary>
        private string _thirdListDescription => string.Format(
            IsExpertNaming() ? Loc!["ExpertWithAccessToSoftwareListDescription"] : Loc!["UserWithAccessToSoftwareListDescription"],
            ViewModel.Model.FolderLabel
        );

        /// <summary>
        /// Adds "loaded" to the root div once the view model has stopped loading.
        /// </summary>
        private string LoadedClass => !ViewModel.IsLoading ? "loaded" : string.Empty;
        /// <summary>
        /// The separator before the licence block is styled as disabled when there is no company
        /// block in front of it.
        /// </summary>
        private string HeaderManagementClass => !IsClientFolder ? "vertical-separator-disabled" : "vertical-separator";

        /// <summary>
        /// Computed on each render from AddCollabButton and passed to the second list.
        /// </summary>
        private bool _addCollabButton => AddCollabButton();

        /// <summary>
        /// Set in OnInitializedAsync: true when LicUserNumber is null or 0. For example, a value of
        /// 0 means no limit, not zero seats.
        /// </summary>
        public bool IsUnlimitedUsersLicence { get; set; }
        private string _unlimitedUsersLicenceText => Loc!["Unlimited"];

        /// <summary>
        /// Remaining licence places. It starts in OnParametersSet and is then moved by one at a
        /// time as CanAccessFolder and HasNotThisLicence accept drops. It can go negative, which
        /// ResfreshText flags.
        /// </summary>
        public int NumberLicensePlaces { get; set; }

        public string CountItemsText
        {
            get
            {
                // Outside the expert view, the text shows either the unlimited label or the number
                // of remaining places. In the expert view it is empty, so ResfreshText later
                // leaves the list's count alone.
                if (!isExpertView())
                {
                    return string.Format(Loc!["CountFreeLicenseText"], IsUnlimitedUsersLicence ? _unlimitedUsersLicenceText : NumberLicensePlaces);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Permet de montrer ou cacher le loader du bouton Valider
        /// </summary>
        public bool _buttonIsLoading { get; set; }

        /// <summary>
        /// Permet d'afficher un loader blanc ou bleu
        /// </summary>
        public bool LoaderColorWhite { get; set; }

        /// <summary>
        /// Identifie la liste d'associations / dissociations
        /// </summary>
        public List<DnDAction<DiscoveryCollabFolderAccessDto>> Actions = new List<DnDAction<DiscoveryCollabFolderAccessDto>>();

        /// <summary>
        /// Les actions associer au collab envoyées en back
        /// </summary>
        public List<DiscoveryCollabFolderAccessDto> ActionsHistory = new List<DiscoveryCollabFolderAccessDto>();

        /// <summary>
        /// Identifie la div en cours d'action (Drag And Drop)
        /// </summary>
        public DnDOrchestrateur<DiscoveryCollabFolderAccessDto> drop { get; set; }

        /// <summary>
        /// Le message d'erreur si le nombre de licences restantes et dans les négatifs
        /// </summary>
        public string? ErrorMessage { get; set; }

        /// <summary>
        /// The breadcrumb address of this page: the expert-client route when IsClientFolder,
        /// otherwise the plain folder route.
        /// </summary>
        Task<string?> IWithBreadcrumbPage.Url => Task.FromResult(IsClientFolder ? string.Format(PageUrls.ExpertClientsAttributionCollabs, ClientPcfCode, FolderId) : string.Format(PageUrls.FolderAttributionCollabs, FolderId));

        public Task<string> Title => Task.FromResult($"{Loc!["BreadcrumbTitle"]}");

        /// <summary>
        /// Ancestors the breadcrumb accepts for this page, computed on each access.
        /// </summary>
        public IEnumerable<string> AllowedAncestorUrls => AllowedAncestorUrlsFunc();

        IEnumerable<string> AllowedAncestorUrlsFunc()
        {

            // Checked first, so an expert or RVD tier on a client folder gets the client-detail
            // ancestor even if another tier test would also match.
            if ((ViewModel.TierType.IsExpertSaas() || ViewModel.TierType.IsRvdSaas()) && IsClientFolder)
            {
                return new string[] { string.Format(PageUrls.ExpertClientsListDetailDossier, ClientPcfCode, FolderId.ToString()), PageUrls.SaasConsole };
            }

            // A mixed SaaS client can arrive from either the expert folder detail page or the
            // plain folder details page, so both are allowed.
            if (ViewModel.TierType.IsMixedSaasClient())
            {
                return new string[] { string.Format(PageUrls.FolderExpertDetailDossier, FolderId), string.Format(PageUrls.FolderDetails, FolderId.ToString()), PageUrls.SaasConsole };
            }

            // Default for every other tier: folder details, then the console.
            return new string[] { string.Format(PageUrls.FolderDetails, FolderId.ToString()), PageUrls.SaasConsole };
        }

        /// <summary>
        /// Permet de récupérer la valeur d'entrée de mes composants lors de leurs initialisations
        /// </summary>
        protected override void OnInitialized()
        {
            // OnInitialized runs before OnInitializedAsync, so these flags are in the view model
            // before the async base initialization runs.
            ViewModel.IsMyCollabs = IsOwnCollabs;
            ViewModel.IsExpertManagement = IsExpertManagement;
            ViewModel.IsClientFolder = IsClientFolder;

            // An empty code leaves whatever value the view model already holds.
            if (!string.IsNullOrEmpty(ClientPcfCode))
            {
                ViewModel.ClientPcfCode = ClientPcfCode;
            }

            base.OnInitialized();
        }

        /// <summary>
        /// Tests the tier in a fixed order and returns on the first match. Expert and RVD tiers
        /// read IsOwnCollabs in opposite senses on client folders. For example, an expert on a
        /// client folder with IsOwnCollabs true gets DragAndDropExpertClientTitleText, while an RVD
        /// tier in the same case gets DragAndDropClientTitleText.
        /// </summary>
        public string DragAndDropTitleFunc()
        {
            // Client SaaS autonome :
            // Folder/{id}/AttributionCollabs
            // ExpertClient/{pcfcode}/Folder/{id}/AttributionCollabs
            if (ViewModel.TierType.IsAutonomousSaasClient())
            {
                return Loc!["DragAndDropClientTitleText"];
            }

            // Client SaaS mixte :
            // ExpertAccess/FolderExpertDetail/{id}/AttributionCollabs
            // Folder/{id}/AttributionCollabs
            if (ViewModel.TierType.IsMixedSaasClient())
            {
                return IsOwnCollabs ? Loc!["DragAndDropClientTitleText"] : Loc!["DragAndDropMixteNotCollabTitleText"];
            }

            // Expert SaaS :
            // ExpertClient/{pcfcode}/Folder/{id}/AttributionCollab
            // Folder/{id}/AttributionCollabs
            if (ViewModel.TierType.IsExpertSaas())
            {
                if (IsClientFolder)
                {
                    return !IsOwnCollabs ? Loc!["DragAndDropClientTitleText"] : Loc!["DragAndDropExpertClientTitleText"];
                }
                else
                {
                    return Loc!["DragAndDropClientTitleText"];
                }
            }

            // Rvd SaaS :
            // ExpertClient/{pcfcode}/Folder/{id}/AttributionCollab
            // Folder/{id}/AttributionCollabs
            if (ViewModel.TierType.IsRvdSaas())
            {
                if (IsClientFolder)
                {
                    return IsOwnCollabs ? Loc!["DragAndDropClientTitleText"] : Loc!["DragAndDropMixteNotCollabTitleText"];
                }
                else
                {
                    return Loc!["DragAndDropClientTitleText"];
                }
            }

            // Administré
            return Loc!["DragAndDropClientTitleText"];
        }

        /// <summary>
        /// Permet de récupérer les valeurs lors de l'initialisation
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Initialiser le viemodel
            if (int.TryParse(FolderId, out int folderId))
            {
                // If FolderId is not an integer, ViewModel.FolderId keeps its previous value.
                ViewModel.FolderId = folderId;
            }

            // The breadcrumb is set up and the licence flag computed only after the base
            // initialization, so both read the view model as it stands then.
            await base.OnInitializedAsync();
            await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
            // For example, LicUserNumber null gives true, 0 gives true, and 5 gives false.
            IsUnlimitedUsersLicence = ViewModel.Model.LicUserNumber == null || ViewModel.Model.LicUserNumber == 0;

        }

        /// <summary>
        /// Permet de récupérer los valeurs lors de chaque paramètrages
        /// </summary>
        protected override void OnParametersSet()
        {
            // Runs after OnInitializedAsync has completed and again whenever parameters are set,
            // which resets the counter from the loaded data plus pending actions. For example, 10
            // seats, 3 licensed collabs without folder access, 4 with folder access and 2 pending
            // associations of collabs without access give 10 - (3 + 4 + 2) = 1. When LicUserNumber
            // is null, the counter keeps its previous value.
            if (ViewModel.Model.LicUserNumber != null)
            {
                NumberLicensePlaces = (int)ViewModel.Model.LicUserNumber
                - (
                    ViewModel.Collabs.Where(j => j.HasLicenceAccess && !j.HasFolderAccess).Count()
                    + ViewModel.Collabs.Where(j => j.HasFolderAccess).Count()
                    + Actions.Where(j => j.Action.Equals(_association) && !j.Item.HasFolderAccess).Count());
            }

            // The base call comes after the counter update so any base logic sees the new value.
            base.OnParametersSet();

        }

        /// <summary>
        /// Permet d'executer un code après le rendu du DOM
        /// </summary>
        protected override Task OnAfterRenderAsync(bool firstRender)
        {

            // Runs after every render because drop is assigned by the reference capture during
            // rendering (not yet while the loader shows). The count text must also follow the
            // value recomputed in OnParametersSet.
            if (drop is not null)
                ResfreshText(_secondListId, NumberLicensePlaces);

            // Returns the base task so the base class's after-render behaviour still runs.
            return base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// Permet de filtrer les collabs avec des licences
        /// </summary>
        /// <param name="collab"></param>
        /// <returns>La liste des collabs avec des licences.</returns>
        public bool HasLicenceAccessFilter(DiscoveryCollabFolderAccessDto collab, bool modifyNumberLicence = false, bool IsNewData = false)
        {
            if (collab.HasLicenceAccess && !collab.HasOnlyFolderAccess)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Permet de filtrer les collabs ne possédant pas de licence
        /// Ajoute une licence au compteur.
        /// </summary>
        /// <param name="collab"></param>
        /// <returns>La liste des collabs n'ayant pas cettes licences.</returns>
        public bool HasNotThisLicence(DiscoveryCollabFolderAccessDto collab, bool modifyNumberLicence = false, bool IsNewData = false)
        {
            // Accepts licence holders marked HasOnlyFolderAccess, and valid accounts without the
            // licence. An inactive account without a licence is rejected.
            if ((collab.HasLicenceAccess && collab.HasOnlyFolderAccess) || (!collab.HasLicenceAccess && collab.HasValidAccount))
            {
                // When the list asks for counting on a limited licence, a collab entering this
                // list frees one place. For example, 0 becomes 1 and the text is refreshed at
                // once.
                if (modifyNumberLicence && !IsUnlimitedUsersLicence)
                {
                    NumberLicensePlaces = NumberLicensePlaces + 1;
                    ResfreshText(_secondListId, NumberLicensePlaces);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Retire une licence au compteur quand on peut accéder à un dossier.
        /// </summary>
        /// <param name="collab"></param>
        /// <param name="modifyNumberLicence"></param>
        /// <param name="IsNewData"></param>
        /// <returns>La liste des collabs pouvant acceder a un dossier</returns>
        public bool CanAccessFolder(DiscoveryCollabFolderAccessDto collab, bool modifyNumberLicence = false, bool IsNewData = false)
        {
            // First group: valid accounts without a licence, or only-folder access holders,
            // accepted only while places remain or the licence is unlimited. For example, with 1
            // place the first such drop succeeds and leaves 0. The next one fails the
            // NumberLicensePlaces > 0 test and is refused.
            if ((!collab.HasLicenceAccess && (IsUnlimitedUsersLicence || NumberLicensePlaces > 0) && collab.HasValidAccount)
                || (collab.HasFolderAccess && collab.HasOnlyFolderAccess && (IsUnlimitedUsersLicence || NumberLicensePlaces > 0) && collab.HasValidAccount))
            {
                // Only limited licences are counted, so the unlimited case never moves the number.
                if (modifyNumberLicence && !IsUnlimitedUsersLicence)
                {
                    NumberLicensePlaces = NumberLicensePlaces - 1;
                    ResfreshText(_secondListId, NumberLicensePlaces);
                }
                return true;
            }
            // Second group: collabs already holding the licence or full folder access. They are
            // accepted when their account is valid, without spending a place.
            if ((collab.HasLicenceAccess && !collab.HasOnlyFolderAccess) ||
                (collab.HasFolderAccess && !collab.HasOnlyFolderAccess))
            {
                if (collab.HasValidAccount)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Ajoute le collab a la liste d'action 
        /// </summary>
        /// <param name="collab"></param>
        public void AddToActionList(DiscoveryCollabFolderAccessDto collab)
        {
            // Toggles a pending action. If the collab already has one, it is removed, so dragging
            // back undoes the move. Otherwise the action is a dissociation when the collab
            // currently has folder access and an association when it does not. Matching uses ==.
            if (Actions!.Any(a => a.Item == collab))
            {
                var action = Actions!.FirstOrDefault(a => a.Item == collab);
                Actions!.Remove(action);
            }
            else
            {
                if (collab.HasFolderAccess)
                {
                    Actions!.Add(new DnDAction<DiscoveryCollabFolderAccessDto>()
                    {
                        Item = collab,
                        Action = _dissociation
                    });
                }
                else
                {
                    Actions!.Add(new DnDAction<DiscoveryCollabFolderAccessDto>()
                    {
                        Item = collab,
                        Action = _association
                    });
                }
            }
        }

        /// <summary>
        /// Given to the orchestrator as CompareItems, and applies the same == comparison used by
        /// AddToActionList.
        /// </summary>
        public bool IsSameDiscoveryCollabFolderAccessDto(DiscoveryCollabFolderAccessDto collab1, DiscoveryCollabFolderAccessDto collab2)
        {
            return collab1 == collab2;
        }

        /// <summary>
        /// Writes the counter text into the list with the given id through the captured
        /// orchestrator. First needs a child with that id to exist.
        /// </summary>
        public void ResfreshText(string id, int LicNumber)
        {
            // Only lists that already show a non-empty count text are updated. The empty text of
            // the expert view therefore suppresses every refresh.
            var itemInList = drop.Childrens.Where(c => c.Id == id).First().CountItemsText!.Any();

            if (itemInList)
            {
                if (IsUnlimitedUsersLicence)
                {
                    drop.UpdateCountItemsText(id, string.Format(Loc!["CountFreeLicenseText"], _unlimitedUsersLicenceText));
                }
                else
                {
                    drop.UpdateCountItemsText(id, string.Format(Loc!["CountFreeLicenseText"], LicNumber));
                    // The error state is on at zero or below. For example, LicNumber 0 or -1 shows
                    // it and 1 hides it. Unlimited licences never set it.
                    drop.HasErrorMessage(id, LicNumber <= 0);
                }
            }
        }

        /// <summary>
        /// Passed as IsItemOnActionsList so the orchestrator can tell which items have a pending
        /// move. It matches with Equals.
        /// </summary>
        public bool IsCollabOnActionsList(DiscoveryCollabFolderAccessDto DiscoveryCollabFolderAccessDto)
        {
            return Actions!.Any(any => any.Item.Equals(DiscoveryCollabFolderAccessDto));
        }

        /// <summary>
        /// Checks ActionsHistory with Equals. It is passed to the orchestrator as
        /// IsItemOnActionsHistoryList.
        /// </summary>
        public bool IsCollabOnActionsHistoryList(DiscoveryCollabFolderAccessDto DiscoveryCollabFolderAccessDto)
        {
            return ActionsHistory!.Any(any => any.Equals(DiscoveryCollabFolderAccessDto));
        }

        /// <summary>
        /// Returns the account validity flag. It is passed to the orchestrator as
        /// IsItemDesabledList.
        /// </summary>
        public bool IsCollabDisabled(DiscoveryCollabFolderAccessDto DiscoveryCollabFolderAccessDto)
        {
            return DiscoveryCollabFolderAccessDto.HasValidAccount;
        }

        /// <summary>
        /// On mobile, the navigation menu is opened instead of the modal and nothing else happens.
        /// On desktop, the create-user modal gets a close button that can ask for confirmation.
        /// </summary>
        private void OnAddCollaboratorClick(string idList)
        {
            if (MediaQueries!.IsMobile)
            {
                _navMenuMobile.OpenMenu();
                return;
            }

            var closeModalBtn = new ModalButton("close", async options =>
            {
                // The create-user form exposes its view model through the modal properties under
                // the key "ViewModel".
                var viewModel = options.Properties.TryGetValue("ViewModel", out var vm) && vm is CreateUserViewModel m ? m : null;
                // Returning true lets the modal close immediately when there is no form view model
                // or nothing can be saved.
                if (viewModel == null || !viewModel.CanSave())
                {
                    return true;
                }

                var modalOption = new ModalOptions(
                    modalType: ModalType.Warning,
                    title: PersonalInfoLoc["UnsaveTitle"],
                    closeButton: new ModalCloseButton(true),
                    buttons: new[]
                    {
                        new ModalButton(
                            text: PersonalInfoLoc["UnsaveExitButtonText"],
                            closeModal: true,
                            callback: ModalButton.BoolResult(true),
                            cssClass: "btn-2 cta-2"),
                        new ModalButton(
                            text: PersonalInfoLoc["UnsaveStayButtonText"],
                            closeModal: true,
                            callback: ModalButton.BoolResult(false),
                            cssClass: "btn-2 cta"),
                    });

                // A second, warning modal asks whether to leave. Its buttons resolve to true for
                // exit and false for stay, and that value decides whether the first modal closes.
                var responseValue = await ModalService!.ShowModal((options =>
                    (RenderFragment)(builder => builder.AddContent(
                        0,
                        UserInfoLoc["PreferencesCenterUnsavedPopupText"])
                    )), modalOption);

                return (responseValue as ModalResult<bool>)!.TypedState;
            }, OnCloseCreateUserModal, "btn-round s cta-3 material-icons close");

            // Title and close behaviour for the create-user modal. The overflow reset class is
            // applied only off mobile.
            var options = new ModalOptions(
                modalType: ModalType.Info,
                title: UsersListLoc["CreateUser"],
                closeButton: closeModalBtn
            )
            {
                CssClass = MediaQueries.IsMobile ? "" : "reset-overflow"
            };

            ModalService?.ShowModal(AddUserTemplate, options);
        }

        /// <summary>
        /// Autorise la fermeture de la modale de création d'utilisateur si aucune saisie n'est en attente
        /// </summary>
        internal static async Task<IModalResult> OnCloseCreateUserModal(IModalOptions options, IModal modal)
        {
            if (!(options.Properties.TryGetValue("ViewModel", out var vm) && vm is CreateUserViewModel viewModel))
            {
                return new ModalResult<bool> { TypedState = true };
            }

            return await Task.FromResult(new ModalResult<bool> { TypedState = !viewModel.CanSave() });
        }

        /// <summary>
        /// Ajoute un collab a la liste.
        /// </summary>
        /// <param name="userModel"></param>
        public async Task AddCollaborator(DiscoveryCollabFolderAccessDto userModel)
        {
            StateHasChanged();

            if (MediaQueries!.IsMobile)
            {
                await _navMenuMobile.CloseMenu();
            }
            else {
                await ModalService.CloseModal(new ModalResult<bool> { TypedState = true });
            }

            await ModalService.ShowSuccessModal(UsersListLoc["UserCreatedTitle"], string.Format(Loc!["UserCreatedMessage"], userModel.ContactEmail.Capitalize()));


            // The new collab enters the second list through the orchestrator, so it is dropped
            // like any other item.
            drop.Childrens.Where(c => c.Id.Equals(_secondListId)).FirstOrDefault().AddItem(userModel);
        }

        /// <summary>
        /// Closes the create-user modal before warning that the email is taken, so the two modals
        /// are not stacked.
        /// </summary>
        public async Task EmailAlreadyInUse(string firstName, string lastName, string email)
        {
            await ModalService.CloseModal(new ModalResult<bool> { TypedState = true });
            await ModalService.ShowWarningModal(UsersListLoc["EmailAlreadyInUsePopupTitle"], string.Format(UsersListLoc["EmailAlreadyInUsePopupMessage"], firstName.Capitalize(), lastName.Capitalize(), email));
        }

        /// <summary>
        /// Hovering the save button switches its loader to the non-white variant, and leaving
        /// switches it back.
        /// </summary>
        public void MouseOver(MouseEventArgs e)
        {
            LoaderColorWhite = false;
        }

        public void MouseOut(MouseEventArgs e)
        {
            LoaderColorWhite = true;
        }

        /// <summary>
        /// Cancelling discards every pending action simply by leaving the page.
        /// </summary>
        public void OnCancel()
        {
            NavigateToNextPage();
        }

        /// <summary>
        /// Enregistre les collabs
        /// </summary>
        public async Task OnValidate()
        {
            // With no pending action, nothing is sent and the page navigates back at once.
            if (!Actions!.Any())
            {
                NavigateToNextPage();
                return;
            }

            // Turns the save button into its loading state. The pending actions are split by their
            // action string into association and dissociation email arrays, then sent with the
            // folder's PcfCode and licence.
            _buttonIsLoading = true;
            var result = await ViewModel.AssociateDissociate(Actions.Where(w => w.Action.Equals(_association)).Select(s => s.Item.ContactEmail).ToArray(),
                                                             Actions.Where(w => w.Action.Equals(_dissociation)).Select(s => s.Item.ContactEmail).ToArray(),
                                                             ViewModel.Model.PcfCode,
                                                             ViewModel.Model.License!.Value);

            // Only a successful result navigates away. Otherwise the user stays on the page.
            if (result.IsSuccess())
            {
                NavigateToNextPage();
            }
        }

        /// <summary>
        /// Permet de naviguer sur la page front Saas
        /// </summary>
        public void NavigateToNextPage()
        {
            // Client folders return to the expert client detail page. Otherwise the expert folder
            // detail page is used when OnFolderExpertDetailDossierPageUrl is set, and the plain
            // folder details page when it is not.
            nav!.NavigateTo(IsClientFolder ? string.Format(PageUrls.ExpertClientsListDetailDossier, ClientPcfCode, FolderId.ToString()) : OnFolderExpertDetailDossierPageUrl ? string.Format(PageUrls.FolderExpertDetailDossier, FolderId.ToString()) : string.Format(PageUrls.FolderDetails, FolderId.ToString()));
        }

        public bool isExpertView()
        {
            // For example, IsOwnCollabs false always gives true. IsOwnCollabs true gives true only
            // when IsExpertManagement is set and IsClientFolder is not.
            return !IsOwnCollabs || (IsExpertManagement && IsOwnCollabs && !IsClientFolder);
        }

        private string LicenceFolderNumberTextSet()
        {
            // An unlimited licence, or a missing or zero user count, shows the unlimited
            // subscription text.
            if (IsUnlimitedUsersLicence || !ViewModel.Model.LicUserNumber.HasValue || ViewModel.Model.LicUserNumber.Equals(0))
            {
                return FolderDetailsLoc!["UnlimitedSubscriptionValue"];
            }

            var SubscriptionText = FolderDetailsLoc!["SubscriptionValue"];
            // Each count is followed by its singular or plural label. For example, 1 folder and 5
            // users give "1" plus SingleFolder and "5" plus MultipleUsers, both inserted into
            // SubscriptionValue.
            var Folders = $"{ViewModel.Model.LicFolderNumber} {(ViewModel.Model.LicFolderNumber > 1 ? FolderDetailsLoc["MultipleFolders"] : FolderDetailsLoc["SingleFolder"])}";
            var Users = $"{ViewModel.Model.LicUserNumber} {(ViewModel.Model.LicUserNumber > 1 ? FolderDetailsLoc["MultipleUsers"] : FolderDetailsLoc["SingleUser"])}";

            return string.Format(SubscriptionText, Folders, Users);


        }

        /// <summary>
        /// Permet de contrôler si le bouton Ajouter un collaborateur doit s'afficher
        /// </summary>
        /// <returns></returns>
        private bool AddCollabButton()
        {
            /// Client SaaS Expert : (FolderDetailMixte / le dossier est géré par l'expert)
            /// attribution initiée par l'expert
            /// pas de bouton AddCollab
            if (ViewModel.TierType.IsExpertSaas() && IsClientFolder && IsOwnCollabs) return false;

            /// Client SaaS RVD : (FolderDetailMixte / le dossier est géré par l'expert)
            /// attribution initiée par l'expert
            /// pas de bouton AddCollab
            if (ViewModel.TierType.IsRvdSaas() && IsClientFolder) return false;

            /// Dans le cas d'un client Autonome : (FolderCollabAssign / le dossier est géré par le client)
            /// attribution initiée par l'expert
            /// pas de bouton AddCollab
            if (!IsClientFolder && !IsOwnCollabs) return false;

            // Reached only when none of the three exclusions above applies, for example an
            // autonomous client managing its own collabs on a non-client folder.
            return true;
        }
        private bool IsExpertNaming()
        {
            // Expert naming is used for expert or RVD tiers viewing another party's collabs on a
            // client folder, for any administered client, and for a mixed client that is not
            // viewing its own collabs.
            if ((ViewModel.TierType.IsExpertSaas() || ViewModel.TierType.IsRvdSaas()) && IsClientFolder && !IsOwnCollabs)
            {
                return true;
            }

            if (ViewModel.TierType.IsAdministratedSaasClient())
            {
                return true;
            }

            if (ViewModel.TierType.IsMixedSaasClient() && !IsOwnCollabs)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Construit l'affichage : en-tête du dossier, listes de glisser-déposer et boutons d'action
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals so that Blazor's diffing can match the same
            // elements from one render to the next. The gaps among them change nothing.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", "folderCollabAssign");
            builder.AddAttribute(2, "class", "page-loading-area " + LoadedClass);
            // Every element here carries the scope attribute so the scoped styles apply to it.
            builder.AddAttribute(3, CssScope);

            // Until loading finishes, only the loader is rendered, so the orchestrator reference
            // stays null and OnAfterRenderAsync skips the refresh.
            if (ViewModel.IsLoading)
            {
                builder.OpenComponent<Loader>(4);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "sub-content");
                builder.AddAttribute(7, CssScope);

                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "data-header-console-saas");
                builder.AddAttribute(10, CssScope);

                // Société
                if (IsClientFolder)
                {
                    // The company block appears only for client folders, which matches
                    // HeaderManagementClass disabling the following separator otherwise.
                    builder.OpenElement(11, "div");
                    builder.AddAttribute(12, "class", "flex-row");
                    builder.AddAttribute(13, CssScope);
                    builder.OpenElement(14, "div");
                    builder.AddAttribute(15, "class", "flex-col");
                    builder.AddAttribute(16, CssScope);
                    builder.OpenElement(17, "div");
                    builder.AddAttribute(18, "class", "text-label-ctn");
                    builder.AddAttribute(19, CssScope);
                    builder.OpenElement(20, "div");
                    builder.AddAttribute(21, "class", "text-label label-value");
                    builder.AddAttribute(22, CssScope);
                    builder.AddContent(23, FolderDetailsLoc!["CompanyNameText"]);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.OpenElement(25, "div");
                    builder.AddAttribute(26, "class", "text-value");
                    builder.AddAttribute(27, CssScope);
                    builder.AddContent(28, ViewModel.Model.CompanyName);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                // Logiciel, licence, abonnement, expiration, gestion
                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "flex-row");
                builder.AddAttribute(31, CssScope);
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", HeaderManagementClass);
                builder.AddAttribute(34, CssScope);
                builder.CloseElement();
                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "flex-col");
                builder.AddAttribute(38, CssScope);

                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "text-label-ctn");
                builder.AddAttribute(41, CssScope);
                builder.OpenElement(42, "div");
                builder.AddAttribute(43, "class", "text-label");
                builder.AddAttribute(44, CssScope);
                builder.AddContent(45, FolderDetailsLoc!["SoftwareText"]);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "text-value label-value");
                builder.AddAttribute(49, CssScope);
                builder.AddContent(50, ViewModel.Model.ArticleLabel);
                builder.CloseElement();

                builder.OpenElement(52, "div");
                builder.AddAttribute(53, "class", "text-label-ctn");
                builder.AddAttribute(54, CssScope);
                builder.OpenElement(55, "div");
                builder.AddAttribute(56, "class", "text-label");
                builder.AddAttribute(57, CssScope);
                builder.AddContent(58, FolderDetailsLoc!["LicenceNumberText"]);
                builder.AddContent(59, " ");
                builder.OpenElement(60, "span");
                builder.AddAttribute(61, "class", "label-value");
                builder.AddAttribute(62, CssScope);
                // Licence number of the folder's software as held in the model.
                builder.AddContent(63, ViewModel.Model.License);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(65, "div");
                builder.AddAttribute(66, "class", "text-label-ctn");
                builder.AddAttribute(67, CssScope);
                builder.OpenElement(68, "div");
                builder.AddAttribute(69, "class", "text-label");
                builder.AddAttribute(70, CssScope);
                builder.AddContent(71, FolderDetailsLoc!["SubscriptionText"]);
                builder.AddContent(72, " ");
                builder.OpenElement(73, "span");
                builder.AddAttribute(74, "class", "label-value");
                builder.AddAttribute(75, CssScope);
                // Subscription text from LicenceFolderNumberTextSet, unlimited or a count of
                // folders and users.
                builder.AddContent(76, LicenceFolderNumberTextSet());
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(78, "div");
                builder.AddAttribute(79, "class", "text-label-ctn");
                builder.AddAttribute(80, CssScope);
                builder.OpenElement(81, "div");
                builder.AddAttribute(82, "class", "text-label");
                builder.AddAttribute(83, CssScope);
                builder.AddContent(84, FolderDetailsLoc!["ExpireDateText"]);
                builder.AddContent(85, " ");
                builder.OpenElement(86, "span");
                builder.AddAttribute(87, "class", "label-value");
                builder.AddAttribute(88, CssScope);
                // Formatted with the current culture's short date pattern.
                builder.AddContent(89, ViewModel.Model.ExpirationDate.Value.ToShortDateString());
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // The management row is shown only to users meeting the expert-or-RVD policy, and
                // only on client folders.
                builder.OpenComponent<AuthorizeView>(91);
                builder.AddAttribute(92, "Policy", "CheckTiersIsSaasExpertOrSaasRvd");
                builder.AddAttribute(93, "Authorized", (RenderFragment<AuthenticationState>)(expertOrRvd => authorizedBuilder =>
                {
                    if (IsClientFolder)
                    {
                        authorizedBuilder.OpenElement(94, "div");
                        authorizedBuilder.AddAttribute(95, "class", "text-label-ctn");
                        authorizedBuilder.AddAttribute(96, CssScope);
                        authorizedBuilder.OpenElement(97, "div");
                        authorizedBuilder.AddAttribute(98, "class", "text-label");
                        authorizedBuilder.AddAttribute(99, CssScope);
                        authorizedBuilder.AddContent(100, Loc!["Gestion"]);
                        authorizedBuilder.AddContent(101, " ");
                        authorizedBuilder.OpenElement(102, "span");
                        authorizedBuilder.AddAttribute(103, "class", "label-value");
                        authorizedBuilder.AddAttribute(104, CssScope);
                        // Client management is recognised by comparing ManagementType with the
                        // value of FolderManagementType.Client. Any other value shows the expert
                        // label.
                        authorizedBuilder.AddContent(105, ViewModel.Model.ManagementType.Equals(FolderManagementType.Client.Value) ? Loc!["CientManagementType"] : Loc!["ExpertManagementType"]);
                        authorizedBuilder.CloseElement();
                        authorizedBuilder.CloseElement();
                        authorizedBuilder.CloseElement();
                    }
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                // Dossier
                builder.OpenElement(107, "div");
                builder.AddAttribute(108, "class", "flex-row");
                builder.AddAttribute(109, CssScope);
                // This separator is always active, unlike the one before the licence block.
                builder.AddMarkupContent(110, $"<div class=\"vertical-separator\" {CssScope}></div>");
                builder.OpenElement(111, "div");
                builder.AddAttribute(112, "class", "flex-col");
                builder.AddAttribute(113, CssScope);
                builder.OpenElement(114, "div");
                builder.AddAttribute(115, "class", "text-label-ctn");
                builder.AddAttribute(116, CssScope);
                builder.OpenElement(117, "div");
                builder.AddAttribute(118, "class", "text-label label-value");
                builder.AddAttribute(119, CssScope);
                builder.AddContent(120, FolderDetailsLoc!["FolderText"]);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(122, "div");
                builder.AddAttribute(123, "class", "text-value");
                builder.AddAttribute(124, CssScope);
                builder.AddContent(125, ViewModel.Model.FolderLabel);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // Vertical spacing between the header and the drag-and-drop area.
                builder.OpenComponent<Spacer4>(127);
                builder.AddAttribute(128, "Vertical", true);
                builder.CloseComponent();
                builder.CloseElement();

                // Glisser-déposer
                builder.OpenElement(129, "div");
                builder.AddAttribute(130, "class", "fcaPage");
                builder.AddAttribute(131, CssScope);
                builder.OpenElement(132, "div");
                builder.AddAttribute(133, "class", "fcaPageHeader");
                builder.AddAttribute(134, CssScope);
                builder.AddContent(135, _dragAndDropTitle);
                builder.CloseElement();

                // The orchestrator receives every collab as Data and the callbacks that compare
                // items, record actions, and report pending, history and disabled states.
                builder.OpenComponent<DnDOrchestrateur<DiscoveryCollabFolderAccessDto>>(137);
                builder.AddAttribute(138, "Data", ViewModel.Collabs);
                builder.AddAttribute(139, "CompareItems", new Func<DiscoveryCollabFolderAccessDto, DiscoveryCollabFolderAccessDto, bool>(IsSameDiscoveryCollabFolderAccessDto));
                builder.AddAttribute(140, "AddAction", new Action<DiscoveryCollabFolderAccessDto>(AddToActionList));
                builder.AddAttribute(141, "IsItemOnActionsList", new Func<DiscoveryCollabFolderAccessDto, bool>(IsCollabOnActionsList));
                builder.AddAttribute(142, "IsItemOnActionsHistoryList", new Func<DiscoveryCollabFolderAccessDto, bool>(IsCollabOnActionsHistoryList));
                builder.AddAttribute(143, "IsItemDesabledList", new Func<DiscoveryCollabFolderAccessDto, bool>(IsCollabDisabled));
                builder.AddAttribute(144, "ChildContent", (RenderFragment)(listBuilder =>
                {
                    // Collabs actifs avec licence
                    listBuilder.OpenComponent<DnDList<DiscoveryCollabFolderAccessDto>>(145);
                    // Dropped items are validated by HasLicenceAccessFilter. The initial contents
                    // are licence holders without folder access.
                    listBuilder.AddAttribute(146, "FilterPredicate", new Func<DiscoveryCollabFolderAccessDto, bool, bool, bool>(HasLicenceAccessFilter));
                    listBuilder.AddAttribute(147, "NameProperty", "ContactEmail");
                    listBuilder.AddAttribute(148, "Id", _firstListId);
                    listBuilder.AddAttribute(149, "InitialValues", ViewModel.Collabs.Where(j => j.HasLicenceAccess && !j.HasFolderAccess).ToList());
                    listBuilder.AddAttribute(150, "NoResultText", (string)Loc!["NoResult"]);
                    listBuilder.AddAttribute(151, "NoFilteredResultText", (string)Loc!["NoFilteredResult"]);
                    listBuilder.AddAttribute(152, "ListTitle", _firstListTitle);
                    listBuilder.AddAttribute(153, "InputPlaceHolder", (string)Loc!["InputPlaceholder"]);
                    listBuilder.AddAttribute(154, "ListDescription", _firstListDescription);
                    listBuilder.AddAttribute(155, "AddMoveAllButton", true);
                    listBuilder.AddAttribute(156, "AddMoveAllButtonText", (string)Loc!["MoveAll"]);
                    // Items are disabled through the HasValidAccount property, with the
                    // inactive-account tooltip shown on them.
                    listBuilder.AddAttribute(157, "DisableItemPropertyName", "HasValidAccount");
                    listBuilder.AddAttribute(158, "InitialToolTip", (string)Loc!["InactivAccount"]);
                    listBuilder.AddAttribute(159, "CanDisableItem", true);
                    listBuilder.CloseComponent();

                    // Collabs sans licence
                    listBuilder.OpenComponent<DnDList<DiscoveryCollabFolderAccessDto>>(161);
                    // Dropped items are validated by HasNotThisLicence. The list starts with every
                    // collab lacking the licence.
                    listBuilder.AddAttribute(162, "FilterPredicate", new Func<DiscoveryCollabFolderAccessDto, bool, bool, bool>(HasNotThisLicence));
                    listBuilder.AddAttribute(163, "NameProperty", "ContactEmail");
                    listBuilder.AddAttribute(164, "Id", _secondListId);
                    listBuilder.AddAttribute(165, "InitialValues", ViewModel.Collabs.Where(j => !j.HasLicenceAccess).ToList());
                    listBuilder.AddAttribute(166, "NoResultText", (string)Loc!["NoResult"]);
                    listBuilder.AddAttribute(167, "NoFilteredResultText", (string)Loc!["NoFilteredResult"]);
                    listBuilder.AddAttribute(168, "ListTitle", _secondListTitle);
                    listBuilder.AddAttribute(169, "ListDescription", _secondListDescription);
                    // Only this list receives the counter text, which is why ResfreshText is
                    // always called with its id.
                    listBuilder.AddAttribute(170, "CountItemsText", CountItemsText);
                    listBuilder.AddAttribute(171, "InputPlaceHolder", (string)Loc!["InputPlaceholder"]);
                    // The add-collaborator button and its click handler belong to this list, and
                    // new users land here.
                    listBuilder.AddAttribute(172, "AddCollabButton", _addCollabButton);
                    listBuilder.AddAttribute(173, "CollabButtonText", (string)Loc!["CollabButtonText"]);
                    listBuilder.AddAttribute(174, "OnClickButtonFunc", new Action<string>(OnAddCollaboratorClick));
                    listBuilder.AddAttribute(175, "RightArrowFrom", true);
                    listBuilder.AddAttribute(176, "RighttArrowTo", true);
                    // The move-all button is offered here only when the licence is unlimited.
                    listBuilder.AddAttribute(177, "AddMoveAllButton", IsUnlimitedUsersLicence);
                    listBuilder.AddAttribute(178, "AddMoveAllButtonText", (string)Loc!["MoveAll"]);
                    listBuilder.AddAttribute(179, "DisableItemPropertyName", "HasValidAccount");
                    listBuilder.AddAttribute(180, "InitialToolTip", (string)Loc!["InactivAccount"]);
                    listBuilder.AddAttribute(181, "CanDisableItem", true);
                    listBuilder.CloseComponent();

                    // Collabs ayant accès au dossier
                    listBuilder.OpenComponent<DnDList<DiscoveryCollabFolderAccessDto>>(183);
                    // Dropped items are validated by CanAccessFolder, which spends places. The
                    // list starts with every collab that has folder access.
                    listBuilder.AddAttribute(184, "FilterPredicate", new Func<DiscoveryCollabFolderAccessDto, bool, bool, bool>(CanAccessFolder));
                    listBuilder.AddAttribute(185, "NameProperty", "ContactEmail");
                    listBuilder.AddAttribute(186, "Id", _thirdListId);
                    listBuilder.AddAttribute(187, "InitialValues", ViewModel.Collabs.Where(j => j.HasFolderAccess).ToList());
                    listBuilder.AddAttribute(188, "NoResultText", (string)Loc!["NoResult"]);
                    listBuilder.AddAttribute(189, "NoFilteredResultText", (string)Loc!["NoFilteredResult"]);
                    listBuilder.AddAttribute(190, "ListTitle", _thirdListTitle);
                    listBuilder.AddAttribute(191, "IsYellowBorder", true);
                    listBuilder.AddAttribute(192, "InputPlaceHolder", (string)Loc!["InputPlaceholder"]);
                    listBuilder.AddAttribute(193, "ListDescription", _thirdListDescription);
                    listBuilder.AddAttribute(194, "AddMoveAllButton", true);
                    listBuilder.AddAttribute(195, "AddMoveAllButtonText", (string)Loc!["MoveAll"]);
                    // Items in the folder-access list are never disabled, whatever their account
                    // state.
                    listBuilder.AddAttribute(196, "CanDisableItem", false);
                    listBuilder.CloseComponent();
                }));
                // Captures the orchestrator instance so that ResfreshText and AddCollaborator can
                // reach its child lists after rendering.
                builder.AddComponentReferenceCapture(197, value => drop = (DnDOrchestrateur<DiscoveryCollabFolderAccessDto>)value);
                builder.CloseComponent();

                // Boutons Annuler / Valider
                builder.OpenElement(199, "div");
                builder.AddAttribute(200, "class", "fcaPageFooter");
                builder.AddAttribute(201, CssScope);
                builder.OpenComponent<Privivan.Blazor.Components.CallToAction.CallToAction>(202);
                builder.AddAttribute(203, "CtaStyle", (Privivan.Blazor.Components.CallToAction.CtaStyle?)Privivan.Blazor.Components.CallToAction.CtaStyle.Secondary);
                builder.AddAttribute(204, "CtaType", Privivan.Blazor.Components.CallToAction.CtaType.Button);
                builder.AddAttribute(205, "CtaSize", Privivan.Blazor.Components.CallToAction.CtaSize.Medium);
                builder.AddAttribute(206, "CtaText", (string)Loc!["CancelButton"]);
                // The secondary call-to-action button cancels through OnCancel.
                builder.AddAttribute(207, "OnClick", EventCallback.Factory.Create(this, OnCancel));
                builder.CloseComponent();

                builder.OpenElement(209, "button");
                builder.AddAttribute(210, "class", "btn-2 cta ");
                // Save runs OnValidate, while the mouse events switch the loader colour for
                // contrast under hover.
                builder.AddAttribute(211, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnValidate));
                builder.AddAttribute(212, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, MouseOver));
                builder.AddAttribute(213, "onmouseout", EventCallback.Factory.Create<MouseEventArgs>(this, MouseOut));
                builder.AddAttribute(214, CssScope);
                // While saving, the button shows the loading text and the loader in place of the
                // save label.
                if (_buttonIsLoading)
                {
                    builder.OpenElement(215, "span");
                    builder.AddAttribute(216, CssScope);
                    builder.AddContent(217, Loc!["LoadingSaveButton"]);
                    builder.CloseElement();
                    builder.OpenComponent<Loader>(219);
                    builder.AddAttribute(220, "White", LoaderColorWhite);
                    builder.CloseComponent();
                }
                else
                {
                    builder.AddContent(221, Loc!["SaveButton"]);
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Closes the root div opened at the top, in both the loading and loaded branches.
            builder.CloseElement();
        }
    }
}
