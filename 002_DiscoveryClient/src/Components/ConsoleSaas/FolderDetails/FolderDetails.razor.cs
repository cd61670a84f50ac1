/*
 * Shows one folder's collaborators in a remotely paged grid with two tabs, and picks the tab, the
 * empty-list message, the folder access button, the breadcrumb and the licence text from the tier
 * type and the folder flags. OnInitializedAsync records the last breadcrumb URL and picks the
 * starting tab; OnParametersSet picks it again and then clears the "returned from details" marker.
 * For each page the grid calls RemoteDataAsync, which turns skip, take, sort and filters into a
 * PaginateQuery for ViewModel.GetCollabsAttachedTofolderById. Dissociating a collaborator or
 * ending a Citrix session first asks for confirmation in a modal, then calls the view model, then
 * reloads the grid. _forceReload is set by the first render, by these actions and by some fetches,
 * and CanRefreshDataGrid returns it once and clears it.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Filter;
using Discovery.Client.Components.Modals;
using Discovery.Client.Helpers;
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.Icon;
using Privivan.Common.Paginate;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Authorization;
using Discovery.ViewModels.ViewModel;
using Privivan.Blazor.Components.CallToAction;
using Discovery.Client.Shared;
using Microsoft.Extensions.Localization;
using Discovery.Dto.Enumerations;
using Discovery.Client.Components.ConsoleSaas.SaasCollaborator;
using Discovery.Client.Extensions;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.Client.Components.ConsoleSaas.FolderDetails
{
    public partial class FolderDetails : IWithBreadcrumbPage
    {
        /// <summary>
        /// Grid instance that receives filter changes, sorting, page-size changes and overlays; its
        /// loaded rows are read by CanRefreshDataGrid.
        /// </summary>
        private DataGrid<SaasCollaboratorModel> _grid;
        /// <summary>
        /// Column used to trigger a reload: a null value is pushed as its filter, and after an
        /// action the grid is sorted on it.
        /// </summary>
        private DataGridColumn<SaasCollaboratorModel> _lastNameColumn;
        private NavMenuMobile _navMenuMobile;
        private const string _dataGridId = "folder-details-data-grid";
        /// <summary>
        /// Total row count from the last non-null remote page; it feeds the pagination values and
        /// the button rules evaluated on the first page.
        /// </summary>
        private int _totalItem;

        [CascadingParameter]
        private Task<AuthenticationState> authenticationStateTask { get; set; }

        [Parameter]
        public bool IsMyCollabs { get; set; }
        [Parameter]
        public string FolderId { get; set; }
        [Parameter]
        public string PcfCodeClient { get; set; }
        [Parameter]
        public bool IsClientFolder { get; set; }
        [Parameter]
        public bool OnFolderExpertDetailDossierPageUrl { get; set; }
        [Parameter]
        public Action<bool> SetParam { get; set; }

        [Parameter] public RenderFragment<IModalOptions> DissociateFolderTemplate { get; set; }
        [Parameter] public RenderFragment<IModalOptions> KillCitrixSessionTemplate { get; set; }
        [Parameter] public RenderFragment<IModalOptions> ManagedUserTemplate { get; set; }
        [Inject]
        private IModalService ModalService { get; set; }
        [Inject]
        private IStringLocalizer<FolderDetails> Loc { get; set; }

        [Inject]
        private IStringLocalizer<Discovery.Client.Pages.Home> LocHome { get; set; }
        [Inject]
        private IStringLocalizer<UserInformations.PersonalInformations.PersonalInformation> PersonalInfoLoc { get; set; }
        [Inject]
        private NavigationManager nav { get; set; }
        [Inject]
        private IAuthorizationService AuthorizationService { get; set; }
        [Inject]
        public INavigationService NavigationService { get; set; }
        private string LoadedClass
        {
            get
            {
                return !ViewModel.IsLoading ? "loaded" : string.Empty;
            }
        }

        /// <summary>
        /// True until the first page arrives after load or after a tab switch. It makes
        /// VisibleFolderAccessButton and DisableFolderManagement depend only on that first total,
        /// so later filtered pages do not change them.
        /// </summary>
        private bool _firstRenderDatagrid = true;
        /// <summary>
        /// Starts from the helper's defaults and is recomputed from the total on every fetch.
        /// </summary>
        private int[] _paginationIntValues = DatagridHelper.PaginationStartValues;
        /// <summary>
        /// RemoteFiltering hands filtering to RemoteDataAsync instead of the grid's own data.
        /// AllowAutoRefresh with RefreshElapsedTime lets the grid refresh on a timer, and
        /// CanRefreshDataGrid decides whether each tick reloads.
        /// </summary>
        private readonly DataGridOptions _options = new()
        {
            ItemsPerPage = DatagridHelper.PaginationStartValues,
            IsExtended = true,
            ExtendedRows = true,
            ShowSelectBoxes = false,
            ShowSearchBar = false,
            HidePagination = false,
            PreviousPageLabel = "<div class=\"material-icons\">keyboard_arrow_left</div>",
            NextPageLabel = "<div class=\"material-icons\">keyboard_arrow_right</div>",
            ShowHeader = true,
            HidePageEntries = true,
            InlineFilters = true,
            ShowLoader = false,
            RemoteFiltering = true,
            AllowAutoRefresh = true,
            RefreshElapsedTime = 10,
        };

        /// <summary>
        /// Holds the inline filter value for each property; its CanReset result enables or disables
        /// the cancel-filter control.
        /// </summary>
        private FilterContext<SaasCollaboratorModel> _filterContext = new();

        /// <summary>
        /// Close guard for the management modal. When the modal properties hold a
        /// SaasCollaboratorAssignViewModel, it returns the negation of CanSave, so pending changes
        /// give false. In every other case it returns true.
        /// </summary>
        private static async Task<IModalResult> CanCloseManagementModal(IModalOptions options, IModal modal)
        {
            if (options.Properties.TryGetValue("ViewModel", out var passVm))
            {
                // declare and cast dico values to target type
                if (passVm is SaasCollaboratorAssignViewModel vm)
                {
                    return await Task.FromResult(new ModalResult<bool>() { TypedState = !vm.CanSave() });
                }
            }
            return new ModalResult<bool>() { TypedState = true };
        }

        /// <summary>
        /// Forwards the page-size choice to the grid; before the grid reference exists this does
        /// nothing.
        /// </summary>
        private void ItemsPerPageChanged(int itemCount)
        {
            _grid?.ItemsPerPageChanged(itemCount);
        }
        /// <summary>
        /// True when the filter context has nothing to reset.
        /// </summary>
        private bool FilterDisabled => !_filterContext.CanReset();


        /// <summary>
        /// The pointer-cursor class is added only while a reset is possible.
        /// </summary>
        private string CancelFilterClass => FilterDisabled
            ? "cancel-filter"
            : "cancel-filter cancel-filter-cursor";
        private string HeaderManagementClass => !IsClientFolder
            ? "vertical-separator-disabled"
            : "vertical-separator";
        private bool IsExpertManagementType { get; set; }
        private bool OnSearchingDatas { get; set; }
        private bool VisibleFolderAccessButton { get; set; }
        private bool DisableFolderManagement { get; set; }
        /// <summary>
        /// Evaluated on every read, so it follows the current tier and management type without
        /// caching.
        /// </summary>
        private bool ShowFolderAccessButton => ShowFolderAccessButtonFunc();
        private bool IsSelectedCollabTab { get; set; }
        /// <summary>
        /// MyCollabsBtnClass and IsExternalCollabBtnClass are mirror images, so exactly one of the
        /// two tabs is styled as selected.
        /// </summary>
        private string MyCollabsBtnClass => !IsSelectedCollabTab
            ? "tab-not-selected"
            : "tab-selected";
        private string IsExternalCollabBtnClass => !IsSelectedCollabTab
            ? "tab-selected"
            : "tab-not-selected";

        /// <summary>
        /// One-shot reload request; CanRefreshDataGrid returns true once and then clears it.
        /// </summary>
        private bool _forceReload { get; set; }
        private string NotFoundMessage => NotFoundMessageFunc();
        public bool IsRvd { get; set; }
        /// <summary>
        /// Compared against the attribution page URLs in IsSelectedCollabTabFunc to detect that the
        /// user came back from that page.
        /// </summary>
        private string _lastBreadcrumbUrl { get; set; } = string.Empty;
        /// <summary>
        /// Checks run in order and the first true result wins. For example, an expert tier on a
        /// client folder whose management type is not Prescripteur fails the first block
        /// (!IsClientFolder and IsExpertManagementType are both false), so the later tier checks
        /// decide, and it returns false if none of them match.
        /// </summary>
        private bool ShowFolderAccessButtonFunc()
        {
            if (ViewModel.TierType.IsExpertSaas() || ViewModel.TierType.IsExpiredExpertSaas())
            {
                if (!IsClientFolder || IsExpertManagementType)
                {
                    return true;
                }
            }
            if (ViewModel.TierType.IsRvdSaas() && !IsExpertManagementType)
            {
                return true;
            }
            if (ViewModel.TierType.IsAutonomousSaasClient())
            {
                return true;
            }
            if (ViewModel.TierType.IsMixedSaasClient() && !IsExpertManagementType)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Chooses the empty-grid message, first by tier and then by client folder, management type
        /// and selected tab. For example, a mixed tier without expert management on the
        /// non-selected tab gives "NoResultMixteMyFolderNoExpert". Any tier not matched falls back
        /// to "NoCollabsFound".
        /// </summary>
        private string NotFoundMessageFunc()
        {
            if (ViewModel.TierType.IsAdministratedSaasClient())
            {
                return IsSelectedCollabTab ? Loc["NoResultatAdministreOrMixteMyCollab"] : Loc["NoResultatAdministreOrMixteNotMyCollab"];
            }

            if (ViewModel.TierType.IsAutonomousSaasClient())
            {
                return Loc["NoCollabsFound"];
            }

            if (ViewModel.TierType.IsMixedSaasClient())
            {
                if (IsExpertManagementType)
                {
                    return IsSelectedCollabTab ? Loc["NoResultatAdministreOrMixteMyCollab"] : Loc["NoResultatAdministreOrMixteNotMyCollab"];
                }
                else
                {
                    return IsSelectedCollabTab ? Loc["NoCollabsFound"] : Loc["NoResultMixteMyFolderNoExpert"];
                }
            }
            if (ViewModel.TierType.IsExpertSaas()) //Dossier client expert saas
            {
                if (IsClientFolder)
                {
                    if (IsExpertManagementType)
                    {
                        // With no SaaS collaborator at all, the selected tab reports that none
                        // exist instead of the generic "no collaborators" text.
                        if (!ViewModel.HasAnySaasCollaborator)
                        {
                            return IsSelectedCollabTab ? Loc["NoSaasCollabFound"] : Loc["NoResultExpertClientFolderNotMyCollab"];
                        }
                        return IsSelectedCollabTab ? Loc["NoCollabsFound"] : Loc["NoResultExpertClientFolderNotMyCollab"];
                    }
                    else
                    {
                        return IsSelectedCollabTab ? Loc["NoSaasCollabFound"] : Loc["NoResultExpertClientFolderNotMyCollabLicenceN"];
                    }
                }
                else
                {
                    return Loc["NoCollabsFound"];
                }
            }

            if (ViewModel.TierType.IsRvdSaas()) //Dossier client rvd expert
            {
                if (IsClientFolder)
                {
                    if (IsExpertManagementType)
                    {
                        return IsSelectedCollabTab ? Loc["NoResultatAdministreOrMixteMyCollab"] : Loc["NoResultatAdministreOrMixteNotMyCollab"];
                    }
                    else
                    {
                        return IsSelectedCollabTab ? Loc["NoCollabsFound"] : Loc["NoResultMixteMyFolderNoExpert"];
                    }
                }
                else
                {
                    return Loc["NoCollabsFound"];
                }
            }

            // Default for tiers matched by none of the checks above.
            return Loc["NoCollabsFound"];
        }
        /// <summary>
        /// Caches the RVD tier test in IsRvd.
        /// </summary>
        public void IsSaasRvd()
        {
            IsRvd = ViewModel.TierType.IsRvdSaas();
        }
        protected override void OnInitialized()
        {
            base.OnInitialized();
        }
        /// <summary>
        /// A FolderId that is not numeric leaves ViewModel.FolderId unchanged. The tab is chosen
        /// before the base call because the grid can already load during it, and the breadcrumb is
        /// set up after it, so Url, Title and AllowedAncestorUrls read the state as it stands then.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (int.TryParse(FolderId, out int id))
            {
                ViewModel.FolderId = id;
            }
            IsSaasRvd();
            // Enumerable.Last throws on an empty sequence, so the breadcrumb must already hold at
            // least one node here.
            _lastBreadcrumbUrl = NavigationService.Breadcrumb.Last().Url;
            // The grid can render and load during the view model's load, before OnParametersSet.
            IsSelectedCollabTab = IsSelectedCollabTabFunc();
            await base.OnInitializedAsync();
            await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
        }
        /// <summary>
        /// Management type is Prescripteur exactly when the model's value equals that enumeration
        /// value. The tab is chosen again here because parameters may have changed.
        /// </summary>
        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            IsExpertManagementType = ViewModel.Model.ManagementType.Equals(FolderManagementType.Prescripteur.Value);
            IsSelectedCollabTab = IsSelectedCollabTabFunc();
            // Cleared after IsSelectedCollabTabFunc has read it, so the "returned from details"
            // override applies to a single parameter pass only.
            NavigationService.NameOfLastPageUrl = string.Empty;
        }
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            // Requests a reload on the first refresh check after the first render.
            if (firstRender)
            {
                _forceReload = true;
            }
        }

        /// <summary>
        /// Clears every stored filter value, which makes FilterDisabled true again.
        /// </summary>
        public void ResetFilter()
        {
            _filterContext.Reset();
        }

        /// <summary>
        /// Order matters: a return from the user details page wins over every tier rule, then each
        /// tier decides. _lastBreadcrumbUrl is empty until OnInitializedAsync sets it (a parent
        /// render during the first load runs OnParametersSet before).
        /// </summary>
        private bool IsSelectedCollabTabFunc()
        {
            if(!string.IsNullOrEmpty(NavigationService.NameOfLastPageUrl) && NavigationService.NameOfLastPageUrl.Equals("MyCollabDetails")) // Show My Collab Raz when breadcrumb navigation
            {
                return true;
            }
            if (ViewModel.TierType.IsAutonomousSaasClient())
            {
                return true;
            }
            if (ViewModel.TierType.IsAdministratedSaasClient())
            {
                return false;
            }

            if (ViewModel.TierType.IsMixedSaasClient()) //Folder Attribution Detail 
            {
                // For the mixed tier, coming back from the folder attribution page restores the
                // tab passed in through IsMyCollabs.
                if (_lastBreadcrumbUrl.Equals(string.Format(PageUrls.FolderAttributionCollabs, FolderId.ToString())))
                {
                    return IsMyCollabs;
                }
                if (OnFolderExpertDetailDossierPageUrl) //On Dossier details
                {
                    return false;
                }
                return true;
            }
            if (ViewModel.TierType.IsExpertSaas()) //Client Folder Attribution Detail
            {
                if (!IsClientFolder)
                {
                    return true;
                }
                // For expert client folders the tab flag is inverted compared with the other tiers
                // (IsMyCollabsForExpert inverts it the same way), so the value passed in is
                // negated here.
                if (_lastBreadcrumbUrl.Equals(string.Format(PageUrls.ExpertClientsAttributionCollabs, PcfCodeClient, FolderId.ToString())))
                {
                    return !IsMyCollabs;
                }
                if (IsExpertManagementType) //Fichier management
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            if (ViewModel.TierType.IsRvdSaas()) //Client Folder Attribution Detail
            {
                if (!IsClientFolder)
                {
                    return true;
                }
                // The RVD tier uses the same return URL as the expert tier but keeps IsMyCollabs
                // as it is.
                if (_lastBreadcrumbUrl.Equals(string.Format(PageUrls.ExpertClientsAttributionCollabs, PcfCodeClient, FolderId.ToString())))
                {
                    return IsMyCollabs;
                }
                if (!IsExpertManagementType) //Fichier Client
                {
                    return true;
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// Builds a PaginateQuery from the grid request and returns one page. For example, skip 20
        /// and take 10 with no sort and an Email "Contains" filter "dup" give a query sorted by
        /// LastName ascending with one Field("Email", Contains, "dup"). A column other than
        /// LastName, FirstName or Email is sent with an empty property name.
        /// </summary>
        private async Task<DataGridRemotePageResult<SaasCollaboratorModel>> RemoteDataAsync(int skip, int take, IReadOnlyDictionary<string, DataGridRemoteFilter> filters, string sortedColumn,
            SortDirection? sortDirection, CancellationToken cancellationToken)
        {
            const string defaultSortedColumn = "LastName";
            List<SortParameter> sortParameters = new();

            if (string.IsNullOrEmpty(sortedColumn))
            {
                sortedColumn = defaultSortedColumn;
                sortDirection = SortDirection.Asc;
            }
            // Only SortDirection.Asc maps to ascending, so a sorted column with a null direction
            // is sent as descending.
            sortParameters.Add(new SortParameter(ModelPropertyNameToDtoPropertyName(sortedColumn), sortDirection == SortDirection.Asc ? ListSortDirection.Ascending : ListSortDirection.Descending));
            List<Field> listFilterRules = new();
            foreach (KeyValuePair<string, DataGridRemoteFilter> filter in filters)
            {
                string propertyName = ModelPropertyNameToDtoPropertyName(filter.Key);
                listFilterRules.Add(new Field(propertyName, ConvertCondition(filter.Value.Condition), filter.Value.Value.ToString()));
            }
            PaginateQuery query = new(skip, take, sortParameters, listFilterRules);
            // int.Parse throws on a non-numeric FolderId, so this fetch needs a numeric id. The
            // tab flag is sent through IsMyCollabsForExpert, so expert client folders query with
            // the inverted flag.
            PaginatedResponse<SaasCollaboratorModel> searchedCollabs = await ViewModel.GetCollabsAttachedTofolderById(int.Parse(FolderId), IsMyCollabsForExpert(), query, cancellationToken);
            // A null response gives an empty page and leaves _totalItem, the pagination values and
            // both button flags unchanged.
            if (searchedCollabs == null)
            {
                return new DataGridRemotePageResult<SaasCollaboratorModel>(0, Array.Empty<SaasCollaboratorModel>());
            }
            DataGridRemotePageResult<SaasCollaboratorModel> paginationResult = new(searchedCollabs.TotalItems, searchedCollabs.Datas);
            _totalItem = paginationResult.TotalItems;
            // Evaluated once per load or tab switch. For example, LicUserNumber 5 with 7 rows sets
            // DisableFolderManagement to true. A null LicUserNumber makes the lifted comparison
            // false, so management stays enabled.
            if (_firstRenderDatagrid)
            {
                _firstRenderDatagrid = false;
                VisibleFolderAccessButton = _totalItem > 0;
                DisableFolderManagement = ViewModel.Model.LicUserNumber < _totalItem;
            }
            // Page-size choices are rebuilt from the total so the options match the current data.
            _paginationIntValues = DatagridHelper.CalculatePaginationIntArray(_totalItem);
            StateHasChanged();
            // Ends the searching state that OnDataGridValueChangedWithFilterContext set before the
            // filter was applied.
            OnSearchingDatas = false;

            // An expert client folder with no SaaS collaborator reloads the collaborator state and
            // requests one more grid refresh, which lets HasAnySaasCollaborator and the messages
            // that depend on it catch up.
            if (ViewModel.TierType.IsExpertSaas() && IsClientFolder && !ViewModel.HasAnySaasCollaborator)
            {
                await ViewModel.RefreshSaasCollab();
                _forceReload = true;
            }
            return paginationResult;
        }

        /// <summary>
        /// Passes through only the three columns that can be sorted or filtered; any other name
        /// becomes an empty string.
        /// </summary>
        private static string ModelPropertyNameToDtoPropertyName(string modelPropertyName)
        {
            return modelPropertyName switch
            {
                nameof(SaasCollaboratorModel.LastName) => nameof(SaasCollaboratorModel.LastName),
                nameof(SaasCollaboratorModel.FirstName) => nameof(SaasCollaboratorModel.FirstName),
                nameof(SaasCollaboratorModel.Email) => nameof(SaasCollaboratorModel.Email),
                _ => string.Empty
            };
        }

        /// <summary>
        /// Maps each grid condition to the query condition with the same name; a value with no
        /// match falls back to EqualsTo.
        /// </summary>
        private static Privivan.Common.Paginate.Condition ConvertCondition(Privivan.Blazor.Components.Condition condition)
        {
            return condition switch
            {
                Privivan.Blazor.Components.Condition.StartsWith => Privivan.Common.Paginate.Condition.StartsWith,
                Privivan.Blazor.Components.Condition.Contains => Privivan.Common.Paginate.Condition.Contains,
                Privivan.Blazor.Components.Condition.EndsWith => Privivan.Common.Paginate.Condition.EndsWith,
                Privivan.Blazor.Components.Condition.EqualsTo => Privivan.Common.Paginate.Condition.EqualsTo,
                Privivan.Blazor.Components.Condition.NotContains => Privivan.Common.Paginate.Condition.NotContains,
                Privivan.Blazor.Components.Condition.GreaterThan => Privivan.Common.Paginate.Condition.GreaterThan,
                Privivan.Blazor.Components.Condition.GreaterOrEqualTo => Privivan.Common.Paginate.Condition.GreaterOrEqualTo,
                Privivan.Blazor.Components.Condition.LessThan => Privivan.Common.Paginate.Condition.LessThan,
                Privivan.Blazor.Components.Condition.LessOrEqualTo => Privivan.Common.Paginate.Condition.LessOrEqualTo,
                Privivan.Blazor.Components.Condition.NotEqualsTo => Privivan.Common.Paginate.Condition.NotEqualsTo,
                _ => Privivan.Common.Paginate.Condition.EqualsTo,
            };
        }
        /// <summary>
        /// Sends the changed filter value to the grid, which then asks RemoteDataAsync for data
        /// again.
        /// </summary>
        private async Task OnDataGridValueChanged(DataGridColumn<SaasCollaboratorModel> filterContext, ChangeEventArgs value)
        {
            await _grid.HandleFilterRuleValueChangedAsync(filterContext, value);
        }
        /// <summary>
        /// Marks the search as running and updates the filter context before the grid call, so the
        /// searching state and the cancel-filter control already show the new value while the fetch
        /// runs.
        /// </summary>
        private async Task OnDataGridValueChangedWithFilterContext(DataGridColumn<SaasCollaboratorModel> filterContext, ChangeEventArgs value, string propertyName)
        {
            OnSearchingDatas = true;
            UpdateFilterContext(value, propertyName);
            await OnDataGridValueChanged(filterContext, value);
        }
        /// <summary>
        /// A string value is converted by the helper according to its type; any other value,
        /// including null, is stored as it is.
        /// </summary>
        private void UpdateFilterContext(ChangeEventArgs value, string propertyName)
        {
            object filterValue;
            Type valueType = value.Value?.GetType();
            if (valueType != null && valueType == typeof(string))
            {
                filterValue = DatagridHelper.GetValueChangedFromString(valueType, value.Value as string);
            }
            else
            {
                filterValue = value.Value;
            }
            _filterContext.SetValue(propertyName, filterValue);
        }
        /// <summary>
        /// Switches the tab and re-arms _firstRenderDatagrid so the button flags are recomputed
        /// from the new tab's total. It then pushes a null last-name filter, which makes the grid
        /// fetch again.
        /// </summary>
        public async void ChangeDatagrid(bool IsCollab)
        {
            IsSelectedCollabTab = IsCollab;
            _firstRenderDatagrid = true;
            await _grid.HandleFilterRuleValueChangedAsync(_lastNameColumn, new ChangeEventArgs(){ Value = null});
        }
        /// <summary>
        /// The &amp;&amp; binds tighter than ?:, so the value is inverted only for an expert tier
        /// on a client folder. For example, there the selected tab (true) queries with false, while
        /// every other case passes the tab flag through.
        /// </summary>
        private bool IsMyCollabsForExpert()
        {
            return IsClientFolder && ViewModel.TierType.IsExpertSaas() ? !IsSelectedCollabTab : IsSelectedCollabTab;
        }
        /// <summary>
        /// Shown only on expert client folders that have no SaaS collaborator while the query flag
        /// from IsMyCollabsForExpert is false.
        /// </summary>
        private bool ShowSaasCollabManagementButton()
        {
            return ViewModel.TierType.IsExpertSaas() && !ViewModel.HasAnySaasCollaborator && IsClientFolder && !IsMyCollabsForExpert();
        }
        /// <summary>
        /// Hands the current query flag to the parent before navigating. The target URL follows the
        /// same priority as SetNameOfPageUrl and BreadcrumbPageUrl: client folder first, then the
        /// expert detail page, then the folder attribution page.
        /// </summary>
        public void Redirect()
        {
            SetParam.Invoke(IsMyCollabsForExpert());
            if (IsClientFolder)
            {
                nav.NavigateTo(string.Format(PageUrls.ExpertClientsAttributionCollabs, PcfCodeClient, FolderId.ToString()));
            } else if (OnFolderExpertDetailDossierPageUrl)
            {
                nav.NavigateTo(string.Format(PageUrls.FolderExpertAttributionCollabs, FolderId.ToString()));
            }
            else
            {
                nav.NavigateTo(string.Format(PageUrls.FolderAttributionCollabs, FolderId.ToString()));
            }
        }
        /// <summary>
        /// Does nothing if the user cancels the confirmation. Otherwise it dissociates the
        /// collaborator for this folder's PcfCode and license with the overlay shown, reports a
        /// failure in an error modal, and reloads the grid either way.
        /// </summary>
        public async Task DissociateCollab(string firstName, string lastName, string email)
        {
            var fullName = firstName + " " + lastName;
            var result = await DissociateCollabModal(fullName);
            if (!result)
            {
                return;
            }

            _grid?.ShowOverlay();
            int status = await ViewModel.AssociateDissociate(email, ViewModel.Model.PcfCode, ViewModel.Model.License.Value);
            _grid?.HideOverlay();
            if (!status.IsSuccess())
            {
                await ModalService.ShowErrorModal(Loc["DissociateErrorModalText"], string.Format(Loc["DissociateErrorSingleCollab"], fullName, ViewModel.Model.FolderLabel));
            }
            // The forced reload, then the null last-name filter, then the sort make the grid fetch
            // fresh rows after the change.
            _forceReload = true;
            await _grid.HandleFilterRuleValueChangedAsync(_lastNameColumn, new ChangeEventArgs() { Value = null });
            await _grid.Sort(_lastNameColumn);
        }

        /// <summary>
        /// Same flow as DissociateCollab for ending a collaborator's Citrix session: confirm, call
        /// with the overlay shown, report a failure, then reload without forcing.
        /// </summary>
        public async Task KillCollabCitrixSession(string email)
        {
            var result = await KillCollabCitrixSessionModal(email);
            if (!result)
            {
                return;
            }

            _grid?.ShowOverlay();
            int status = await ViewModel.KillUserCitrixSession(email);
            _grid?.HideOverlay();
            if (!status.IsSuccess())
            {
                await ModalService.ShowErrorModal(Loc["KillSessionErrorModalText"], string.Format(Loc["KillSessionErrorCollab"], email));
            }
            await _grid.HandleFilterRuleValueChangedAsync(_lastNameColumn, new ChangeEventArgs() { Value = null });
            await _grid.Sort(_lastNameColumn);
        }
        /// <summary>
        /// The Cancel button returns false and Validate returns true, and that boolean becomes the
        /// method's result. The email is put both in the collapsible list and in the modal
        /// properties for the template.
        /// </summary>
        public async Task<bool> KillCollabCitrixSessionModal(string email)
        {
            var options = new Users.ModalOptionsCollapsibleList(new() { new CollapsibleListItem { GroupName = email } }, ModalType.Confirm, Loc["ModalTitleKillCitrixSession"], new ModalCloseButton(),
                new ModalButton(Loc["UnsaveCancelButtonText"], true, ModalButton.BoolResult(false), "btn-2 cta-2"),
                new ModalButton(Loc["Validate"], true, ModalButton.BoolResult(true), "btn-2 cta")
            );
            options.Properties.Add("email", email);
            var result = await ModalService.ShowModal(KillCitrixSessionTemplate, options) as ModalResult<bool>;
            return result.TypedState;
        }
        /// <summary>
        /// Returns true once after a forced reload request. Otherwise it returns true while any
        /// loaded row is still being associated or dissociated, so the periodic refresh continues
        /// until those processes finish.
        /// </summary>
        public bool CanRefreshDataGrid()
        {
            if (_forceReload)
            {
                _forceReload = false;
                return true;
            }
            if (_grid.Data != null)
            {
                return _grid.Data.Any(s => s.IsInAssociationProcess) || _grid.Data.Any(s => s.IsInDissociationProcess);
            }
            return false;
        }
        /// <summary>
        /// Closes the open modal with a true result, reloads the collaborator state and requests a
        /// grid reload.
        /// </summary>
        public async Task CloseManageCollaborators()
        {
            await ModalService.CloseModal(new ModalResult<bool>() { TypedState = true });
            await ViewModel.RefreshSaasCollab();
            _forceReload = true;
            StateHasChanged();
        }
        /// <summary>
        /// On mobile the navigation menu opens instead of a modal. On desktop a full modal opens,
        /// and its close button asks for confirmation when the assign view model has changes it can
        /// save.
        /// </summary>
        private void OnManagedSaasCollaborators()
        {
            if (MediaQueries.IsMobile)
            {
                _navMenuMobile.OpenMenu();
            }
            else
            {
                var xButton = new ModalButton("close", async (IModalOptions options) =>
                {
                    if (options.Properties.TryGetValue("ViewModel", out var passVm))
                    {
                        // declare and cast dico values to target type
                        if (passVm is SaasCollaboratorAssignViewModel vm)
                        {
                            if (vm.CanSave())
                            {
                                // The Exit button returns true and lets the modal close; the Stay
                                // button returns false and keeps it open.
                                var unsavedModalOptions = new ModalOptions(ModalType.Confirm, Loc["UnsaveTitle"], new ModalCloseButton(),
                                    new ModalButton(Loc["UnsaveExitButtonText"], true, ModalButton.BoolResult(true), "btn-2 cta-2"),
                                    new ModalButton(Loc["UnsaveStayButtonText"], true, ModalButton.BoolResult(false), "btn-2 cta"));
                                var resultModal = await ModalService.ShowModal(
                                    a => builder =>
                                    {
                                        builder.AddContent(0, Loc["PreferencesCenterUnsavedPopupText"]);
                                    },
                                    unsavedModalOptions) as ModalResult<bool>;

                                return resultModal.TypedState;
                            }
                        }
                    }

                    return true;
                }, CanCloseManagementModal, "btn-round s cta-3 material-icons close");

                ModalService.ShowModal(ManagedUserTemplate, new ModalOptions(ModalType.Full, Loc["SaasCollabManagement"], xButton)
                {
                    CssClass = MediaQueries.IsMobile ? "" : "reset-overflow"
                });
            }
        }
        /// <summary>
        /// Shows the collaborator's full name grouped under the folder label; Validate returns true
        /// and Cancel returns false. Both values are also added to the modal properties for the
        /// template.
        /// </summary>
        private async Task<bool> DissociateCollabModal(string fullName)
        {
            var options = new Users.ModalOptionsCollapsibleList(new() { new CollapsibleListItem { Value = fullName, GroupName = ViewModel.Model.FolderLabel } },
                ModalType.Confirm, Loc["ModalTitleDissociationCollabMessage"], new ModalCloseButton(),
                new ModalButton(Loc["UnsaveCancelButtonText"], true, ModalButton.BoolResult(false), "btn-2 cta-2"),
                new ModalButton(Loc["Validate"], true, ModalButton.BoolResult(true), "btn-2 cta")
            );
            options.Properties.Add("folderLabel", ViewModel.Model.FolderLabel);
            options.Properties.Add("userFullName", fullName);
            var result = await ModalService.ShowModal(DissociateFolderTemplate, options) as ModalResult<bool>;
            return result.TypedState;
        }
        [Inject]
        private IStringLocalizer<SaasCollaboratorList> LocSaasCollaboratorList { get; set; }
        /// <summary>
        /// Records where the user came from, rebuilds the breadcrumb as Home followed by the
        /// collaborator list, and then opens the collaborator's details page built from the email.
        /// </summary>
        private void GetContactDetailsUrl(string emailCollab)
        {
            SetNameOfPageUrl();
            NavigationService.Breadcrumb.Clear();
            NavigationService.Breadcrumb.Add(new BreadcrumbNode(LocHome["DefaultBreadcrumbTitle"], PageUrls.Home));
            NavigationService.Breadcrumb.Add(new BreadcrumbNode(LocSaasCollaboratorList["BreadcrumbTitle"], PageUrls.MyCollabs));
            nav.NavigateTo(string.Format(PageUrls.MyCollabDetails, emailCollab));
        }
        /// <summary>
        /// Stores the constant's name, not the URL, as the marker for the page to return to.
        /// </summary>
        private void SetNameOfPageUrl()
        {
            if (IsClientFolder)
            {
                NavigationService.NameOfLastPageUrl = nameof(PageUrls.ExpertClientsListDetailDossier);
            }
            else if (OnFolderExpertDetailDossierPageUrl)
            {
                NavigationService.NameOfLastPageUrl = nameof(PageUrls.FolderExpertDetailDossier);
            }
            else
            {
                NavigationService.NameOfLastPageUrl = nameof(PageUrls.FolderDetails);
            }
        }
        /// <summary>
        /// Builds the licence text, with zero or null meaning unlimited. For example, 3 folders and
        /// 1 user give "3 {MultipleFolders}" and "1 {SingleUser}" inserted into SubscriptionValue.
        /// If both counts are unlimited the unlimited text is returned; if only one is unlimited,
        /// the other's text goes into the matching unlimited format.
        /// </summary>
        private string LicenceFolderNumberTextSet()
        {
            string unlimitedText = Loc["UnlimitedSubAndFoldersValue"];
            if (ViewModel.Model.LicUserNumber is null or 0 && ViewModel.Model.LicFolderNumber is null or 0) return unlimitedText;

            string subValue = Loc["SubscriptionValue"];
            var folderLicenceText = ViewModel.Model.LicFolderNumber > 1
                ? $"{ViewModel.Model.LicFolderNumber} {Loc["MultipleFolders"]}"
                : $"{ViewModel.Model.LicFolderNumber} {Loc["SingleFolder"]}";
            var userLicenceText = ViewModel.Model.LicUserNumber > 1
                ? $"{ViewModel.Model.LicUserNumber} {Loc["MultipleUsers"]}"
                : $"{ViewModel.Model.LicUserNumber} {Loc["SingleUser"]}";
            if (ViewModel.Model.LicUserNumber is null or 0)
            {
                string unlimitedUserText = Loc["UnlimitedSubValue"];
                return string.Format(unlimitedUserText, folderLicenceText);
            }

            if (ViewModel.Model.LicFolderNumber is null or 0)
            {
                string unlimitedFolderText = Loc["UnlimitedFolderValue"];
                return string.Format(unlimitedFolderText, userLicenceText);
            }
            return string.Format(subValue, folderLicenceText, userLicenceText);
        }

        public Task<string> Url => BreadcrumbPageUrl();

        public Task<string> Title => Task.FromResult($"{Loc["BreadcrumbTitle"]} {ViewModel.Model.FolderLabel}");

        public IEnumerable<string> AllowedAncestorUrls => AllowedAncestorUrlsFunc();

        /// <summary>
        /// A client folder takes priority over the expert detail flag, and the plain folder details
        /// URL is the fallback.
        /// </summary>
        private Task<string> BreadcrumbPageUrl()
        {
            if (IsClientFolder)
            {
                return Task.FromResult(string.Format(PageUrls.ExpertClientsListDetailDossier, PcfCodeClient, FolderId));
            }

            if (OnFolderExpertDetailDossierPageUrl)
            {
                return Task.FromResult(string.Format(PageUrls.FolderExpertDetailDossier, FolderId));
            }
            return Task.FromResult(string.Format(PageUrls.FolderDetails, FolderId));
        }
        /// <summary>
        /// Administrated tiers, and mixed tiers on the expert detail page, accept the folder expert
        /// list as an ancestor. Expert and RVD tiers on a client folder accept the client detail
        /// page. Every other case accepts My folders, and every list also includes the SaaS
        /// console.
        /// </summary>
        private IEnumerable<string> AllowedAncestorUrlsFunc()
        {
            if (ViewModel.TierType.IsAdministratedSaasClient() || 
                (ViewModel.TierType.IsMixedSaasClient() && OnFolderExpertDetailDossierPageUrl))
            {
                return new List<string> { PageUrls.FolderExpertList, PageUrls.SaasConsole };
            }
            else if (ViewModel.TierType.IsExpertSaas() || ViewModel.TierType.IsRvdSaas())
            {
                if (IsClientFolder)
                {
                    return new List<string> { string.Format(PageUrls.ExpertClientsListDetailClient, PcfCodeClient), PageUrls.SaasConsole };
                }
            }
            return new List<string> { PageUrls.Myfolders, PageUrls.SaasConsole };
        }
    }
}
