/*
 * Blazor page that lets a user move one collaborator's folders between an "available" list and an
 * "assigned" list, then saves the moves as associations and dissociations. Initialization copies
 * the cascaded email and the ownership flag into the view model, loads its data and sets up the
 * breadcrumb. The company and licence drop-downs reload the folder set and push it into the
 * drag-and-drop orchestrator. The two lists' filter predicates accept or refuse drops and keep the
 * free licence count and its text in step, while AddToActionList records each move as a pending
 * action. Save and Continue send the pending actions split into dissociated and associated folder
 * ids; Save then leaves for the collaborator details page, while Continue stays and records what
 * was sent in ActionsHistory.
 */
using ZalnoMex.Blazor.MVVM;
using Discovery.BusinessLogic.Models.ConsoleSaas.CollabDetails;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Rendering;
using Discovery.Dto.Saas;
using Microsoft.Extensions.Localization;
using Discovery.BusinessLogic.Models.DragAndDrop;
using Privivan.Blazor.Components.Icon;
using Privivan.Blazor.Components.CallToAction;
using Microsoft.AspNetCore.Components.Forms;
using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Services;
using Discovery.ViewModels.ViewModel.ConsoleSaas.CollabFolderAssignViewModel;
using Discovery.BusinessLogic.Enumerations;
using Discovery.Client.Components.DragAndDrop;
using Discovery.Client.Components.DropDownList;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Shared;
using System.Linq.Expressions;
using System.Text.Json;

namespace Discovery.Client.Components.ConsoleSaas.CollabFolderAssign
{
    public class CollabFolderAssign : ViewBase<ICollabFolderAssignViewModel, CollabDetailsModel>, IWithBreadcrumbPage
    {
        /// <summary>
        /// Added as a valueless attribute on every element this component renders, so that its
        /// scoped stylesheet selectors match them.
        /// </summary>
        private const string CssScope = "b-s2rvtcony6";

        [CascadingParameter(Name = "Email")]
        public string Email { get; set; }

        [Parameter]
        public bool IsOwnCollabs { get; set; }

        [Inject] private NavigationManager nav { get; set; } = null!;

        [Inject] private IStringLocalizer<CollabFolderAssign> Loc { get; set; }
        /// <summary>
        /// Action labels built from the enum names; OnValidate and OnContinue compare against them
        /// to split the pending actions into two id arrays.
        /// </summary>
        private readonly string _dissociation = AssignmentsActions.Dissociation.ToString();
        private readonly string _association = AssignmentsActions.Association.ToString();

        /// <summary>
        /// Id of the list of folders the collaborator cannot access; it is used to find that list
        /// in drop.Childrens and to target its count text and error flag.
        /// </summary>
        private readonly string _firstListId = InputHelper.CreateId("HasNoFolderAccess");
        /// <summary>
        /// Id of the list of folders the collaborator can access; the licence checks count its
        /// items to tell whether the collaborator already holds a licence place.
        /// </summary>
        private readonly string _secondListId = InputHelper.CreateId("HasFolderAccess");

        [Inject]
        public INavigationService NavigationService { get; set; } = null!;

        // No loader sur le parent si les shared components qui le composent sont loading sinon le style est mal defini
        private string LoadedClass => ViewModel.IsLoading == false ? "loaded" : string.Empty;
        private string _licencePlaceholder { get; set; }

        private EditForm _CollabFolderAssignEditForm;

        private bool _validateButtonIsLoading { get; set; }
        private bool _continueButtonIsLoading { get; set; }
        public bool LoaderColorWhite { get; set; }

        /// <summary>
        /// A licence whose maximum user count is 0 is treated as unlimited, so free places are
        /// neither counted nor limited.
        /// </summary>
        public bool IsUnlimitedUsersLicence => ViewModel.LicenseMaxUsers.Equals(0);

        private string _unlimitedUsersLicenceText => Loc["Unlimited"];
        /// <summary>
        /// Count text shown on the available list; it is built only for the user's own
        /// collaborators, and an empty value there also stops ResfreshText from ever updating it.
        /// </summary>
        public string CountItemsText
        {
            get
            {
                if (ViewModel.IsOwnCollabs)
                {
                    return string.Format(Loc["CountFreeLicenseText"], IsUnlimitedUsersLicence ? _unlimitedUsersLicenceText : (object)ViewModel.NumberFreeLicencePlaces);
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Pending moves not yet sent to the server, at most one entry per folder object, because
        /// AddToActionList toggles an existing entry off.
        /// </summary>
        public List<DnDAction<DiscoverySaasFolderAssignDto>> Actions = new();
        /// <summary>
        /// Snapshots of folders saved by Continue, holding the assignment state they were saved to,
        /// which the orchestrator queries through IsFolderOnActionsHistoryList.
        /// </summary>
        public List<DiscoverySaasFolderAssignDto> ActionsHistory = new();

        /// <summary>
        /// Set by the component reference capture in BuildRenderTree, so it is null until the
        /// orchestrator has rendered once.
        /// </summary>
        public DnDOrchestrateur<DiscoverySaasFolderAssignDto> drop { get; set; }

        /// <summary>
        /// The cascaded email and the ownership flag are copied into the view model here, before
        /// OnInitializedAsync calls ViewModel.Initialize, which runs after this method.
        /// </summary>
        protected override void OnInitialized()
        {
            ViewModel.Email = Email;
            ViewModel.IsOwnCollabs = IsOwnCollabs;
            base.OnInitialized();
        }

        /// <summary>
        /// The placeholder is chosen last because it reads CompanyLicenses and IsExpertSaas, which
        /// ViewModel.Initialize loads.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
            await ViewModel.Initialize();
            _licencePlaceholder = SetLicencePlaceHolder();
        }

        /// <summary>
        /// Selecting a company reloads its licences, hands the new folder set to the orchestrator
        /// and drops the pending actions, which refer to the previous folder set.
        /// </summary>
        private async Task OnChangeRsSelectAsync(string value)
        {
            await ViewModel.GetLicensesByPcfCode(value);
            drop.UpdateNewDatas(ViewModel.Folders);
            clearActionList();
        }

        /// <summary>
        /// Unlike the company change, this also rewrites the available list's count text, because
        /// the new licence brings its own number of free places.
        /// </summary>
        private async Task OnChangeLicenseSelect(string value)
        {
            await ViewModel.GetFoldersByLicenseNumber(value);
            ResfreshText(_firstListId, ViewModel.NumberFreeLicencePlaces);
            drop.UpdateNewDatas(ViewModel.Folders);
            clearActionList();
        }

        /// <summary>
        /// Checks run in order, so an own-collaborators view with no licences shows the no-licence
        /// text even for an expert user.
        /// </summary>
        private string SetLicencePlaceHolder()
        {
            if (IsOwnCollabs && ViewModel.CompanyLicenses.Count() == 0)
                return Loc["NoLicence"];
            if (IsOwnCollabs && ViewModel.IsExpertSaas)
                return Loc["LicencePlaceHolderExpertOwnFolder"];
            if (!IsOwnCollabs)
                return Loc["LicensePlaceholderExpertView"];
            return Loc["LicensePlaceholderClientView"];
        }

        /// <summary>
        /// Returns true when the licence is unlimited, or when, for the user's own collaborators,
        /// there are no free places left; otherwise false.
        /// </summary>
        public bool CanMoveAll()
        {
            if (ViewModel.LicenseMaxUsers.Equals(0))
            {
                return true;
            }

            if (IsOwnCollabs && ViewModel.NumberFreeLicencePlaces <= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Filter predicate of the available list. With IsNewData it splits freshly loaded folders
        /// by IsMyCollabAssigned; otherwise it accepts the drop and can only change the licence
        /// count.
        /// </summary>
        public bool HasNoFolderAccess(DiscoverySaasFolderAssignDto folder, bool modifyNumberLicence = false, bool IsNewData = false)
        {
            if (IsNewData)
            {
                return !folder.IsMyCollabAssigned;
            }

            // A place is freed only when no folder other than this one remains in the assigned
            // list, i.e. the collaborator loses their last folder. Example: with 1 free place and
            // only folder A assigned, moving A back gives 2; with A and B assigned, moving A back
            // leaves it at 1.
            if (modifyNumberLicence
                && !drop.Childrens.Where(w => w.Id.Equals(_secondListId)).First().Items.Where(w => !w.DosId.Equals(folder.DosId)).Any()
                && !IsUnlimitedUsersLicence
                )
            {
                ViewModel.NumberFreeLicencePlaces++;
                ResfreshText(_firstListId, ViewModel.NumberFreeLicencePlaces);
            }
            return true;
        }

        /// <summary>
        /// Filter predicate of the assigned list, mirroring HasNoFolderAccess: with IsNewData it
        /// selects assigned folders; otherwise it can refuse a drop and take a licence place.
        /// </summary>
        public bool HasFolderAccess(DiscoverySaasFolderAssignDto folder, bool modifyNumberLicence = false, bool IsNewData = false)
        {
            if (IsNewData)
            {
                return folder.IsMyCollabAssigned;
            }

            //verif dépassement du nombre de droit
            if (IsOwnCollabs
                && ViewModel.NumberFreeLicencePlaces <= 0
                && !IsUnlimitedUsersLicence
                && !drop.Childrens.Where(w => w.Id.Equals(_secondListId)).First().Items.Any()
                )// vérif où était la personne avant son déplacement
            {
                // The error flag is put on the available list, which is where the count text is
                // shown.
                drop.HasErrorMessage(_firstListId, true);
                return false;
            }

            // A place is taken only for the collaborator's first assigned folder. Example: with 2
            // free places and an empty assigned list, dropping A gives 1; then dropping B finds A
            // in the list and leaves it at 1.
            if (modifyNumberLicence
                && !drop.Childrens.Where(w => w.Id.Equals(_secondListId)).First().Items.Where(w => !w.DosId.Equals(folder.DosId)).Any()
                && !IsUnlimitedUsersLicence
                )
            {
                ViewModel.NumberFreeLicencePlaces--;
                ResfreshText(_firstListId, ViewModel.NumberFreeLicencePlaces);
            }
            return true;
        }

        /// <summary>
        /// Matches with Equals on the item, whereas AddToActionList matches by reference with ==.
        /// </summary>
        public bool IsFolderOnActionsList(DiscoverySaasFolderAssignDto DiscoverySaasFolderAssignDto)
        {
            return Actions.Any(any => any.Item.Equals(DiscoverySaasFolderAssignDto));
        }

        /// <summary>
        /// Looks the folder up in the history by DosId. If the folder's current IsMyCollabAssigned
        /// equals the saved state, the entry is removed and false is returned; otherwise true.
        /// Example: with history {DosId 7, assigned true}, folder 7 with assigned false gives true,
        /// and folder 7 with assigned true removes the entry and gives false.
        /// </summary>
        public bool IsFolderOnActionsHistoryList(DiscoverySaasFolderAssignDto DiscoverySaasFolderAssignDto)
        {
            if (ActionsHistory.Any(any => any.DosId.Equals(DiscoverySaasFolderAssignDto.DosId)))
            {
                var item = ActionsHistory.First(w => w.DosId.Equals(DiscoverySaasFolderAssignDto.DosId));
                if (DiscoverySaasFolderAssignDto.IsMyCollabAssigned.Equals(item.IsMyCollabAssigned))
                {
                    ActionsHistory.Remove(item);
                    return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Handed to the orchestrator as IsItemDesabledList; it returns true for every folder.
        /// </summary>
        public bool IsFolderDisabled(DiscoverySaasFolderAssignDto DiscoverySaasFolderAssignDto)
        {
            return true;
        }

        /// <summary>
        /// A second move of the same folder object cancels its pending action, so dragging a folder
        /// back undoes it. A new action is chosen from the loaded state: an assigned folder is
        /// being dissociated, and an unassigned one associated.
        /// </summary>
        public void AddToActionList(DiscoverySaasFolderAssignDto folder)
        {
            if (Actions.Any(a => a.Item == folder))
            {
                var item = Actions.FirstOrDefault(a => a.Item == folder);
                Actions.Remove(item);
            }
            else
            {
                if (folder.IsMyCollabAssigned)
                {
                    Actions.Add(new DnDAction<DiscoverySaasFolderAssignDto>()
                    {
                        Item = folder,
                        Action = _dissociation
                    });
                }
                else
                {
                    Actions.Add(new DnDAction<DiscoverySaasFolderAssignDto>()
                    {
                        Item = folder,
                        Action = _association
                    });
                }
            }
        }

        /// <summary>
        /// Compares by reference, so two DTOs with the same DosId are different items here.
        /// </summary>
        public bool IsSameDiscoverySaasFolderAssignDto(DiscoverySaasFolderAssignDto folder1, DiscoverySaasFolderAssignDto folder2)
        {
            return folder1 == folder2;
        }

        /// <summary>
        /// Clears the pending actions only; ActionsHistory is left as it is.
        /// </summary>
        public void clearActionList()
        {
            Actions.Clear();
        }

        /// <summary>
        /// Does nothing when the list has no count text, which is the case when not viewing the
        /// user's own collaborators. On a limited licence it also sets the list's error flag when
        /// the count is 0 or below.
        /// </summary>
        public void ResfreshText(string id, int LicNumber)
        {
            if (drop.Childrens.Where(c => c.Id == id).First().CountItemsText.Any())
            {
                if (IsUnlimitedUsersLicence)
                {
                    drop.UpdateCountItemsText(id, string.Format(Loc["CountFreeLicenseText"], _unlimitedUsersLicenceText));
                }
                else
                {
                    drop.UpdateCountItemsText(id, string.Format(Loc["CountFreeLicenseText"], LicNumber));
                    drop.HasErrorMessage(id, LicNumber <= 0);
                }
            }
            
        }

        /// <summary>
        /// Hovering the Save button switches its loader off white and leaving it switches it back;
        /// the value is read only while the Save button is loading.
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
        /// With no pending actions it navigates away at once, without calling the server.
        /// </summary>
        public async void OnValidate()
        {
            if (!Actions.Any())
            {
                NavigateToNextPage();
                return;
            }
            _validateButtonIsLoading = true;

            // Dissociated ids come first and associated ids second; only a successful result
            // leaves the page, so on failure the user stays with the pending actions intact.
            if ((await ViewModel.CollabsFoldersAssignments(Actions
                .Where(w => w.Action.Equals(_dissociation))
                .Select(s => s.Item.DosId)
                .ToArray(),
                Actions
                .Where(w => w.Action.Equals(_association))
                .Select(s => s.Item.DosId)
                .ToArray()))
                .IsSuccess())
                NavigateToNextPage();

            _validateButtonIsLoading = false;
            // The event callback cannot await an async void method, so its automatic render
            // happens at the first await; this explicit call renders the final state of the
            // button.
            StateHasChanged();
        }

        /// <summary>
        /// Unlike OnValidate, does nothing when there are no pending actions, and on success stays
        /// on the page.
        /// </summary>
        public async void OnContinue()
        {
            if (!Actions.Any()) return;

            _continueButtonIsLoading = true;

            if ((await ViewModel.CollabsFoldersAssignments(Actions
                .Where(w => w.Action.Equals(_dissociation))
                .Select(s => s.Item.DosId)
                .ToArray(),
                Actions
                .Where(w => w.Action.Equals(_association))
                .Select(s => s.Item.DosId)
                .ToArray()))
                .IsSuccess())
            {
                // Each saved folder is recorded with its assignment flipped, i.e. the state it was
                // just saved to, and the pending list is then emptied so the next Continue sends
                // only new moves.
                foreach (var item in Actions)
                {
                    ActionsHistory.Add(new DiscoverySaasFolderAssignDto
                    {
                        DosId = item.Item.DosId,
                        DosLibelle = item.Item.DosLibelle,
                        IsMyCollabAssigned = !item.Item.IsMyCollabAssigned,
                    });
                }
                Actions.Clear();
            }
            _continueButtonIsLoading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Leaves without saving; pending actions are simply dropped with the page.
        /// </summary>
        public void OnCancel()
        {
            NavigateToNextPage();
        }

        /// <summary>
        /// Goes to the collaborator details page for the email held by the view model.
        /// </summary>
        public void NavigateToNextPage()
        {
            nav.NavigateTo(string.Format(PageUrls.MyCollabDetails, ViewModel.Email));
        }
        /// <summary>
        /// A negative count gets a fixed message asking for collaborators to be dissociated first;
        /// any other count gets the localized list error text.
        /// </summary>
        public void SetErrorMessage(int LicNumber)
        {
            ErrorMessage = LicNumber < 0
                ? "Trop de collaborateurs sur la licence, veuillez dissocier des collaborateurs avant de pouvoir associer de nouveau"
                : Loc["ErrorListText"];
        }

        #region IWithBreadcrumbPage
        /// <summary>
        /// This page's own breadcrumb entry, for the same collaborator email.
        /// </summary>
        Task<string> IWithBreadcrumbPage.Url => Task.FromResult(string.Format(PageUrls.MyCollabsAttributionFolders, Email));
        public Task<string> Title => Task.FromResult($"{Loc["BreadcrumbTitle"]}");

        /// <summary>
        /// The breadcrumb accepts only the console page and this collaborator's details page as
        /// ancestors.
        /// </summary>
        public IEnumerable<string> AllowedAncestorUrls => new List<string>
        {
            PageUrls.SaasConsole,
            string.Format(PageUrls.MyCollabDetails, Email)
        };
        #endregion

        #region Rendering
        /// <summary>
        /// Shows only a loader while the view model loads; otherwise it renders the header, the
        /// selects inside an edit form bound to the view model, the drag-and-drop orchestrator and
        /// the footer. Sequence numbers are unique across the helper methods (5–22, 42–68, 81–112,
        /// 115–148), so the renderer can match elements between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", "collabFolderAssign");
            builder.AddAttribute(2, "class", "page-loading-area " + LoadedClass);
            builder.AddAttribute(3, CssScope);
            if (ViewModel.IsLoading)
            {
                builder.OpenComponent<Loader>(4);
                builder.CloseComponent();
            }
            else
            {
                BuildHeader(builder);

                builder.OpenComponent<Spacer4>(23);
                builder.AddAttribute(24, "Horizontal", true);
                builder.CloseComponent();

                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "sub-content");
                builder.AddAttribute(27, CssScope);
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "DnDPage");
                builder.AddAttribute(30, CssScope);

                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "DnDPageHeader");
                builder.AddAttribute(33, CssScope);
                builder.AddContent(34, Loc["CollabFolderAssignHeaderText"]);
                builder.CloseElement();
                builder.AddMarkupContent(35, "\n");

                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "id", "selects");
                builder.AddAttribute(38, CssScope);
                builder.OpenComponent<EditForm>(39);
                builder.AddAttribute(40, "Model", (object)ViewModel);
                // The edit context is ignored; the method group BuildSelects is used as the form's
                // child content.
                builder.AddAttribute(41, "ChildContent", (RenderFragment<EditContext>)(context => BuildSelects));
                builder.AddComponentReferenceCapture(69, form => _CollabFolderAssignEditForm = (EditForm)form);
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(70, "\n");

                builder.OpenElement(71, "div");
                builder.AddAttribute(72, CssScope);
                builder.OpenComponent<DnDOrchestrateur<DiscoverySaasFolderAssignDto>>(73);
                // The orchestrator gets the folder data plus callbacks for pending actions,
                // history, item comparison and disabling; the two lists in its child content
                // supply the filter predicates.
                builder.AddAttribute(74, "Data", (IEnumerable<DiscoverySaasFolderAssignDto>)ViewModel.Folders);
                builder.AddAttribute(75, "IsItemOnActionsList", new Func<DiscoverySaasFolderAssignDto, bool>(IsFolderOnActionsList));
                builder.AddAttribute(76, "IsItemOnActionsHistoryList", new Func<DiscoverySaasFolderAssignDto, bool>(IsFolderOnActionsHistoryList));
                builder.AddAttribute(77, "CompareItems", new Func<DiscoverySaasFolderAssignDto, DiscoverySaasFolderAssignDto, bool>(IsSameDiscoverySaasFolderAssignDto));
                builder.AddAttribute(78, "AddAction", new Action<DiscoverySaasFolderAssignDto>(AddToActionList));
                builder.AddAttribute(79, "IsItemDesabledList", new Func<DiscoverySaasFolderAssignDto, bool>(IsFolderDisabled));
                builder.AddAttribute(80, "ChildContent", (RenderFragment)BuildFolderLists);
                // The only place drop is assigned; everything in this component that touches drop
                // relies on this capture having run.
                builder.AddComponentReferenceCapture(113, orchestrator => drop = (DnDOrchestrateur<DiscoverySaasFolderAssignDto>)orchestrator);
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(114, "\n");

                BuildFooter(builder);

                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Header showing the collaborator label and the full name from the view model's model.
        /// </summary>
        private void BuildHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "data-header");
            builder.AddAttribute(7, CssScope);
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "flex-col");
            builder.AddAttribute(10, CssScope);
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "text-label-ctn");
            builder.AddAttribute(13, CssScope);
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "text-label");
            builder.AddAttribute(16, CssScope);
            builder.AddContent(17, Loc["Collaborater"]);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(18, "\n");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "text-value");
            builder.AddAttribute(21, CssScope);
            builder.AddContent(22, ViewModel.Model.FullName);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The company drop-down appears only when viewing someone else's collaborators; the
        /// licence drop-down is always shown and can be disabled by the view model.
        /// </summary>
        private void BuildSelects(RenderTreeBuilder builder)
        {
            if (!ViewModel.IsOwnCollabs)
            {
                builder.OpenElement(42, "div");
                builder.AddAttribute(43, CssScope);
                builder.OpenComponent<DiscoveryDropDownList>(44);
                builder.AddAttribute(45, "Id", InputHelper.CreateId("CompaniesNames"));
                builder.AddAttribute(46, "Choices", ViewModel.CompaniesNames);
                builder.AddAttribute(47, "PlaceHolder", Loc["CompanyNamePlaceholder"]);
                builder.AddAttribute(48, "Label", Loc["CompanyNamePlaceholder"]);
                builder.AddAttribute(49, "OnChange", EventCallback.Factory.Create<string>(this, OnChangeRsSelectAsync));
                builder.AddAttribute(50, "IconPosition", CtaIconPosition.Right);
                builder.AddAttribute(51, "Icon", (Icons?)Icons.Company);
                builder.AddAttribute(52, "Value", ViewModel.RsPcfCode);
                builder.AddAttribute(53, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ViewModel.RsPcfCode = value));
                builder.AddAttribute(54, "ValueExpression", (Expression<Func<string>>)(() => ViewModel.RsPcfCode));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(55, "div");
            builder.AddAttribute(56, CssScope);
            builder.OpenComponent<DiscoveryDropDownList>(57);
            builder.AddAttribute(58, "Id", InputHelper.CreateId("CompanyLicenses"));
            builder.AddAttribute(59, "Choices", ViewModel.CompanyLicenses);
            builder.AddAttribute(60, "PlaceHolder", _licencePlaceholder);
            builder.AddAttribute(61, "Label", _licencePlaceholder);
            builder.AddAttribute(62, "OnChange", EventCallback.Factory.Create<string>(this, OnChangeLicenseSelect));
            builder.AddAttribute(63, "IconPosition", CtaIconPosition.Right);
            builder.AddAttribute(64, "Icon", (Icons?)Icons.License);
            builder.AddAttribute(65, "Disabled", ViewModel.SelectDisabledForLicences);
            builder.AddAttribute(66, "Value", ViewModel.LicenseNumber);
            builder.AddAttribute(67, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ViewModel.LicenseNumber = value));
            builder.AddAttribute(68, "ValueExpression", (Expression<Func<string>>)(() => ViewModel.LicenseNumber));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Both lists start from the same folder set split by IsMyCollabAssigned; a null folder set
        /// passes null as the initial values. Only the available list carries the count text and
        /// the error message.
        /// </summary>
        private void BuildFolderLists(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DnDList<DiscoverySaasFolderAssignDto>>(81);
            builder.AddAttribute(82, "FilterPredicate", new Func<DiscoverySaasFolderAssignDto, bool, bool, bool>(HasNoFolderAccess));
            builder.AddAttribute(83, "InitialValues", ViewModel.Folders?.Where(w => !w.IsMyCollabAssigned).ToList());
            builder.AddAttribute(84, "NameProperty", "DosLibelle");
            builder.AddAttribute(85, "ListTitle", Loc["AvailableFolderListHeaderText"]);
            builder.AddAttribute(86, "Id", _firstListId);
            builder.AddAttribute(87, "CountItemsText", CountItemsText);
            builder.AddAttribute(88, "RightArrowFrom", true);
            builder.AddAttribute(89, "RighttArrowTo", true);
            builder.AddAttribute(90, "NoResultText", Loc["NoResult"]);
            builder.AddAttribute(91, "NoFilteredResultText", Loc["NoFilteredResult"]);
            builder.AddAttribute(92, "ErrorMessage", ErrorMessage);
            builder.AddAttribute(93, "InputPlaceHolder", Loc["ListPlaceholder"]);
            builder.AddAttribute(94, "Disabled", ViewModel.ListDisabled);
            builder.AddAttribute(95, "AddMoveAllButton", true);
            builder.AddAttribute(96, "AddMoveAllButtonText", Loc["MoveAll"]);
            builder.AddAttribute(97, "CanDisableItem", true);
            builder.CloseComponent();
            builder.AddMarkupContent(98, "\n");

            builder.OpenComponent<DnDList<DiscoverySaasFolderAssignDto>>(99);
            builder.AddAttribute(100, "FilterPredicate", new Func<DiscoverySaasFolderAssignDto, bool, bool, bool>(HasFolderAccess));
            builder.AddAttribute(101, "InitialValues", ViewModel.Folders?.Where(w => w.IsMyCollabAssigned).ToList());
            builder.AddAttribute(102, "NameProperty", "DosLibelle");
            builder.AddAttribute(103, "ListTitle", Loc["AssignedFolderListHeaderText"]);
            builder.AddAttribute(104, "NoResultText", Loc["NoResult"]);
            builder.AddAttribute(105, "NoFilteredResultText", Loc["NoFilteredResult"]);
            builder.AddAttribute(106, "Id", _secondListId);
            builder.AddAttribute(107, "IsYellowBorder", true);
            builder.AddAttribute(108, "InputPlaceHolder", Loc["ListPlaceholder"]);
            builder.AddAttribute(109, "Disabled", ViewModel.ListDisabled);
            builder.AddAttribute(110, "AddMoveAllButton", true);
            builder.AddAttribute(111, "AddMoveAllButtonText", Loc["MoveAll"]);
            builder.AddAttribute(112, "CanDisableItem", true);
            builder.CloseComponent();
        }

        /// <summary>
        /// Three actions: Cancel leaves without saving, Continue saves and stays, and Save saves
        /// and leaves. Each save button shows a loader while its own request runs.
        /// </summary>
        private void BuildFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(115, "div");
            builder.AddAttribute(116, "class", "DnDPageFooter");
            builder.AddAttribute(117, CssScope);

            builder.OpenComponent<CallToAction>(118);
            builder.AddAttribute(119, "CtaStyle", (CtaStyle?)CtaStyle.Secondary);
            builder.AddAttribute(120, "CtaType", CtaType.Button);
            builder.AddAttribute(121, "CtaSize", CtaSize.Medium);
            builder.AddAttribute(122, "CtaText", Loc["CancelButton"]);
            builder.AddAttribute(123, "OnClick", EventCallback.Factory.Create(this, OnCancel));
            builder.CloseComponent();
            builder.AddMarkupContent(124, "\n");

            builder.OpenElement(125, "button");
            builder.AddAttribute(126, "class", "btn-2 cta-2");
            // OnContinue is wrapped in a lambda that drops the mouse event arguments, because it
            // takes no parameters.
            builder.AddAttribute(127, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnContinue()));
            builder.AddAttribute(128, CssScope);
            if (_continueButtonIsLoading)
            {
                builder.OpenElement(129, "span");
                builder.AddAttribute(130, CssScope);
                builder.AddContent(131, Loc["LoadingSaveButton"]);
                builder.CloseElement();
                builder.AddMarkupContent(132, "\n");
                builder.OpenComponent<Loader>(133);
                builder.CloseComponent();
            }
            else
            {
                builder.AddContent(134, Loc["ContinueButton"]);
            }
            builder.CloseElement();
            builder.AddMarkupContent(135, "\n");

            builder.OpenElement(136, "button");
            builder.AddAttribute(137, "class", "btn-2 cta");
            builder.AddAttribute(138, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnValidate));
            builder.AddAttribute(139, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, MouseOver));
            builder.AddAttribute(140, "onmouseout", EventCallback.Factory.Create<MouseEventArgs>(this, MouseOut));
            builder.AddAttribute(141, CssScope);
            if (_validateButtonIsLoading)
            {
                builder.OpenElement(142, "span");
                builder.AddAttribute(143, CssScope);
                builder.AddContent(144, Loc["LoadingSaveButton"]);
                builder.CloseElement();
                builder.AddMarkupContent(145, "\n");
                builder.OpenComponent<Loader>(146);
                builder.AddAttribute(147, "White", LoaderColorWhite);
                builder.CloseComponent();
            }
            else
            {
                builder.AddContent(148, Loc["SaveButton"]);
            }
            builder.CloseElement();

            builder.CloseElement();
        }
        #endregion
    }
}
