/*
 * Shows one client's SaaS folders in a remotely paged, filterable data grid, and lets the user
 * create folders, delete them or dissociate them, one at a time or for a whole selection.
 * Initialization runs first. It checks the RVD policy, picks up a licence number only for RVD
 * users, passes both to the view model and then works out which action buttons are allowed. The
 * grid pulls each page through RemoteDataAsync, which turns column names and filters into a
 * paginated query and picks the RVD or expert fetch on the view model. Each action asks for
 * confirmation in a modal, calls the view model behind a grid overlay, and then sets _forceReload.
 * It also clears the application-name filter and re-sorts, so the next CanRefreshDataGrid check
 * reports that the grid should refresh.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Filter;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Users;
using Discovery.Client.Extensions;
using Discovery.Client.Helpers;
using Discovery.Dto.Enumerations;
using Discovery.Dto.Saas;
using Discovery.ViewModels.ViewModel;
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.Icon;
using Privivan.Common.Paginate;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Discovery.Client.Components.ConsoleSaas.ClientFoldersList;

public partial class ClientFoldersList : ViewBase<IClientFoldersListViewModel, ClientModel>, IWithBreadcrumbPage
{
    [Inject] private IStringLocalizer<ClientFoldersList> Loc { get; set; }

    /// <summary>
    /// Grid reference; every grid action and CanRefreshDataGrid dereference it.
    /// </summary>
    private DataGrid<SaasFolderModel> _grid;
    private const string DataGridId = "clientFolder-data-grid";
    /// <summary>
    /// Application-name column, reset and re-sorted after each action to reload the grid.
    /// </summary>
    private DataGridColumn<SaasFolderModel> _applicationNameColumn;

    [Parameter] public string PcfCodeClient { get; set; }
    [Parameter] public RenderFragment<IModalOptions> AddFolderTemplate { get; set; }
    [Parameter] public RenderFragment<IModalOptions> DeleteFolderTemplate { get; set; }
    [Parameter] public RenderFragment<IModalOptions> DissociateFolderTemplate { get; set; }
    /// <summary>
    /// Supplies the licence number used for RVD queries; invoked only when IsRvd is true.
    /// </summary>
    [Parameter] public Func<int> GetLicenceNumber { get; set; }

    [CascadingParameter] private Task<AuthenticationState> authenticationStateTask { get; set; }
    [Inject] public INavigationService NavigationService { get; set; }
    [Inject] private IModalService ModalService { get; set; }
    [Inject] private IAuthorizationService AuthorizationService { get; set; }
    [Inject] private IJSRuntime JSRuntime { get; set; }
    [Inject] public IConfiguration Configuration { get; set; }
    /// <summary>
    /// Starts at 1000 and is replaced by the server's total on the first successful page load.
    /// </summary>
    private int _totalItem = 1000;
    /// <summary>
    /// Result of the "CheckTiersIsSaasRvd" policy; it selects the RVD or expert query and the
    /// button rules.
    /// </summary>
    public bool IsRvd { get; set; }
    private bool IsCreateButtonAccessible;
    private bool IsDeleteButtonAccessible;
    private bool IsDissociateButtonAccessible;
    public int SelectedLicence { get; set; }

    /// <summary>
    /// Evaluates the RVD policy and re-renders so markup that depends on IsRvd updates.
    /// </summary>
    public async Task IsSaasRvd()
    {
        IsRvd = await ApplyPolicy("CheckTiersIsSaasRvd");
        StateHasChanged();
    }

    #region filter

    /// <summary>
    /// Filtering and paging run on the server through RemoteDataAsync, and auto refresh re-queries
    /// every RefreshElapsedTime units whenever CanRefreshDataGrid allows.
    /// </summary>
    private readonly DataGridOptions _options = new()
    {
        ItemsPerPage = new[] { 10, 20, 50, 100 },
        IsExtended = true,
        ExtendedRows = true,
        ShowSelectBoxes = true,
        ShowSearchBar = false,
        HidePagination = false,
        PreviousPageLabel = "<div class=\"material-icons\">keyboard_arrow_left</div>",
        NextPageLabel = "<div class=\"material-icons\">keyboard_arrow_right</div>",
        ShowHeader = true,
        HidePageEntries = true,
        InlineFilters = true,
        ShowLoader = false,
        RemoteFiltering = true,
        ShowLoaderOnRemoteLoading = true,
        AllowAutoRefresh = true,
        RefreshElapsedTime = 10
    };

    /// <summary>
    /// Null-conditional because the page-size selector can fire before the grid reference is
    /// captured.
    /// </summary>
    private void ItemsPerPageChanged(int itemCount)
    {
        _grid?.ItemsPerPageChanged(itemCount);
    }

    private FilterContext<SaasFolderModel> _filterContext = new();
    /// <summary>
    /// The reset control is disabled when the filter context has nothing it can reset.
    /// </summary>
    private bool FilterDisabled => !_filterContext.CanReset();
    /// <summary>
    /// Set when the user edits a filter and cleared once RemoteDataAsync has produced a page.
    /// </summary>
    private bool OnSearchingDatas { get; set; }

    #endregion

    /// <summary>
    /// Returns "loaded" once the view model stops loading, and an empty string while it is still
    /// loading.
    /// </summary>
    private string LoadedClass
    {
        get
        {
            if (!ViewModel.IsLoading)
            {
                return "loaded";
            }

            return string.Empty;
        }
    }

    #region ButtonAccess

    private string CancelFilterClass =>
        FilterDisabled ? "cancel-filter" : "cancel-filter cancel-filter-cursor";

    /// <summary>
    /// Maps the three management-type values (all, expert, client) to localized labels; Mixte has
    /// no entry here.
    /// </summary>
    private Dictionary<string, string> ManagementType;
    private bool _forceReload { get; set; }
    private string SoftwareOnlineUrl => Configuration["ManageSaasUrl"];


    #endregion


    #region Accueil

    /// <summary>
    /// The client code is copied to the view model before base initialization, so it is already set
    /// when the base runs.
    /// </summary>
    protected override void OnInitialized()
    {
        ViewModel.PcfCodeClient = PcfCodeClient;
        base.OnInitialized();

        ManagementType = new Dictionary<string, string>()
        {
            { FolderManagementType.Tous.Value, Loc["AllFileManagement"] },
            { FolderManagementType.Prescripteur.Value, Loc["ExpertFileManagement"] },
            { FolderManagementType.Client.Value, Loc["ClientFileManagement"] }
        };
    }

    /// <summary>
    /// Order matters: IsRvd must be known before the licence is read and before the view model is
    /// initialized. SetButtonsAccess runs last because it reads ViewModel.Model.ManagementType.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await IsSaasRvd();
        if (IsRvd)
        {
            SetCurrentLicence();
        }

        ViewModel.IsRvd = IsRvd;
        await base.OnInitializedAsync();

        await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
        SetButtonsAccess();
    }

    /// <summary>
    /// Leaves all three flags false for an expired expert SaaS. Otherwise create and delete are
    /// allowed for RVD on Client management, for non-RVD on Prescripteur management, and for Mixte
    /// in either case. Dissociate is allowed only for non-RVD on Client or Mixte.
    /// </summary>
    private void SetButtonsAccess()
    {
        if (ViewModel.ExpertTiersType.IsExpiredExpertSaas())
        {
            return;
        }

        if (IsRvd && ViewModel.Model.ManagementType == FolderManagementType.Client.Value ||
            (!IsRvd && ViewModel.Model.ManagementType == FolderManagementType.Prescripteur.Value ||
             ViewModel.Model.ManagementType == FolderManagementType.Mixte.Value))
        {
            IsCreateButtonAccessible = true;
            IsDeleteButtonAccessible = true;
        }

        if ((!IsRvd && (ViewModel.Model.ManagementType == FolderManagementType.Client.Value)) ||
            (!IsRvd && (ViewModel.Model.ManagementType == FolderManagementType.Mixte.Value)))
        {
            IsDissociateButtonAccessible = true;
        }
    }

    /// <summary>
    /// Per-row delete rule: an expert may delete Prescripteur folders and an RVD may delete Client
    /// folders, neither while the expert SaaS is expired. Any other licence type gives false.
    /// </summary>
    public bool DeleteBtnAccess(string licType)
    {
        if (licType == FolderManagementType.Prescripteur &&
            !IsRvd && !ViewModel.ExpertTiersType.IsExpiredExpertSaas())
        {
            return true;
        }

        if (licType == FolderManagementType.Client && IsRvd && !ViewModel.ExpertTiersType.IsExpiredExpertSaas())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Per-row dissociate rule: only a non-RVD user may dissociate, only Client-licensed folders,
    /// and only while the expert SaaS is not expired.
    /// </summary>
    public bool DissociateBtnAccess(string licType)
    {
        return licType == FolderManagementType.Client && !IsRvd && !ViewModel.ExpertTiersType.IsExpiredExpertSaas();
    }

    /// <summary>
    /// Waits for the cascading authentication state, then checks that user against the named policy
    /// and reports whether it succeeded.
    /// </summary>
    private async Task<bool> ApplyPolicy(string policyName)
    {
        System.Security.Claims.ClaimsPrincipal user = (await authenticationStateTask).User;
        AuthorizationResult result = await AuthorizationService.AuthorizeAsync(user, policyName);
        return result.Succeeded;
    }

    /// <summary>
    /// Also stores the number on the view model so the RVD query uses the same licence.
    /// </summary>
    private void SetCurrentLicence()
    {
        SelectedLicence = GetLicenceNumber.Invoke();
        ViewModel.LicNumero = SelectedLicence;
    }

    /// <summary>
    /// Opens the creation modal with a single close button.
    /// </summary>
    private void OnFolderCreation()
    {
        const string closeBtnText = "close";
        // Runs when the close button is used. If the form holds data that could be saved, a second
        // modal asks whether to leave without saving and returns that choice. With nothing to lose
        // it returns true and the modal closes straight away.
        Func<IModalOptions, Task<bool>> onClosing = async (IModalOptions options) =>
        {
            if (options.Properties.TryGetValue("ViewModel", out var viewmodel) &&
                viewmodel is CreateFolderViewModel createFolderViewModel &&
                createFolderViewModel.CanSave())
            {
                var btn1 = new ModalButton(Loc["UnsaveExitButtonText"], true, ModalButton.BoolResult(true),
                    "btn-2 cta-2");
                var btn2 = new ModalButton(Loc["UnsaveStayButtonText"], true, ModalButton.BoolResult(false),
                    "btn-2 cta");
                var options1 = new ModalOptions(ModalType.Delete, Loc["UnsaveTitle"],
                    new ModalCloseButton(true), btn1, btn2);
                return (await ModalService.ShowModal(
                    lp => builder =>
                    {
                        builder.AddContent(0, Loc["PreferencesCenterUnsavedPopupText"]);
                    },
                    options1) as ModalResult<bool>).TypedState;
            }

            return true;
        };
        // Returns TypedState = !isValid, so the close result is true when the form cannot be saved
        // and false when it can.
        ModalButtonCallback callback = async (IModalOptions options, IModal modal) =>
        {
            bool isValid = false;
            if (options.Properties.TryGetValue("ViewModel", out var viewmodel) &&
                viewmodel is CreateFolderViewModel createFolderViewModel)
            {
                isValid = createFolderViewModel.CanSave();
            }

            return await Task.FromResult(new ModalResult<bool>()
            {
                TypedState = !isValid
            });
        };
        var closeBtn = new ModalButton(closeBtnText, onClosing, callback, "btn-round s cta-3 material-icons close");
        // The "reset-overflow" class is applied only on non-mobile screens.
        ModalService.ShowModal(AddFolderTemplate,
            new ModalOptions(ModalType.Infos, Loc["FolderCreation"], closeBtn) { CssClass = MediaQueries.IsMobile ? "" : "reset-overflow"});
    }

    #endregion

    #region Delete Folders

    /// <summary>
    /// Bulk delete. Nothing happens if no rows are selected, or if a non-RVD user has any
    /// Client-licensed row in the selection.
    /// </summary>
    private async Task OnFoldersDelete()
    {
        if (!_grid.SelectedRows.Any() ||
            !IsRvd && _grid.SelectedRows.Where(i => i.LicUse == FolderManagementType.Client).Any())
        {
            return;
        }

        // Builds the confirmation list from the selection, grouping each folder name under its
        // application name.
        var items = new List<CollapsibleListItem>();
        foreach (var folder in _grid.SelectedRows)
        {
            items.Add(new CollapsibleListItem { GroupName = folder.ApplicationName, Value = folder.FolderName });
        }

        if (!await DeleteFolders(items))
        {
            return;
        }

        _grid?.ShowOverlay();

        // Deletes all selected ids in one call. The overlay hides the grid while the call runs.
        var result = await ViewModel.DeleteFolders(_grid.SelectedRows.Select(f => f.FolderId).ToArray());

        _grid?.HideOverlay();

        if (!result)
        {
            await ModalService.ShowErrorModal(Loc["DeleteErrorModalText"], String.Format(Loc["DeleteErrorMultipleFolders"]));
        }

        // Sets the one-shot reload flag. Clearing the application-name filter and re-sorting then
        // makes the grid fetch fresh data, even after a failure.
        _forceReload = true;
        await Utilities.HandleFilterRuleValueChangedAsync(_grid, _applicationNameColumn,
            new ChangeEventArgs { Value = null });
        await _grid.Sort(_applicationNameColumn);
    }

    /// <summary>
    /// Confirmation modal for deletion. It uses the plural title when more than one item is listed,
    /// and returns true only when Validate is clicked.
    /// </summary>
    private async Task<bool> DeleteFolders(List<CollapsibleListItem> collapsibleListItems)
    {
        return (await ModalService.ShowModal(DeleteFolderTemplate,
            new ModalOptionsCollapsibleList(collapsibleListItems, ModalType.Delete,
                collapsibleListItems.Count > 1
                    ? Loc["ModalTitleDeleteFoldersMessage"]
                    : Loc["ModalTitleDeleteFolderMessage"],
                new ModalCloseButton(true),
                new ModalButton(Loc["UnsaveCancelButtonText"], true, ModalButton.BoolResult(false),
                    "btn-2 cta-2"),
                new ModalButton(Loc["Validate"], true, ModalButton.BoolResult(true),
                    "btn-2 cta"))) as ModalResult<bool>).TypedState;
    }

    /// <summary>
    /// Single-row delete. The group name comes from the matching row in the grid's current data, so
    /// that row must be present when this is called.
    /// </summary>
    private async Task OnFolderDelete(int folderId, string folderName)
    {
        var collapsibleListItems = new List<CollapsibleListItem>
        {
            new CollapsibleListItem
            {
                GroupName = _grid.Data.Where(w => w.FolderId.Equals(folderId)).Select(s => s.ApplicationName).First(),
                Value = folderName
            }
        };
        collapsibleListItems.OrderBy(ob => ob.GroupName);
        
        if (!await DeleteFolders(collapsibleListItems))
        {
            return;
        }

        // The grid refreshes itself, so the row is looked up again after confirmation and the
        // delete is skipped if it has gone.
        if (_grid.Data.FirstOrDefault(f => f.FolderId == folderId) is null)
        {
            return;
        }

        _grid?.ShowOverlay();

        var result = await ViewModel.DeleteFolders(folderId);

        _grid?.HideOverlay();

        if (!result)
        {
            // The failure message includes the folder name.
            await ModalService.ShowErrorModal(Loc["DeleteErrorModalText"], String.Format(Loc["DeleteErrorSingleFolder"], folderName));
        }
        _forceReload = true;

        await Utilities.HandleFilterRuleValueChangedAsync(_grid, _applicationNameColumn,
            new ChangeEventArgs { Value = null });
        await _grid.Sort(_applicationNameColumn);
    }

    #endregion

    #region Dissociate Folders

    /// <summary>
    /// Single-row dissociation. It follows the same steps as OnFolderDelete but calls
    /// DetachContacts on the view model.
    /// </summary>
    private async Task OnFolderDissociation(int folderId, string folderName)
    {
        var collapsibleListItems = new List<CollapsibleListItem>
        {
            new CollapsibleListItem
            {
                GroupName = _grid.Data.Where(w => w.FolderId.Equals(folderId)).Select(s => s.ApplicationName).First(),
                Value = folderName
            }
        };
        collapsibleListItems.OrderBy(ob => ob.GroupName);

        if (!await DissociateFolder(collapsibleListItems))
        {
            return;
        }

        // Skips the call if the row has left the grid data while the modal was open.
        if (_grid.Data.FirstOrDefault(f => f.FolderId == folderId) is null)
        {
            return;
        }

        _grid?.ShowOverlay();

        var result = await ViewModel.DetachContacts(folderId);

        _grid?.HideOverlay();

        if (!result)
        {
            await ModalService.ShowErrorModal(Loc["DissociateErrorModalText"],
                String.Format(Loc["DissociateErrorSingleFolder"], folderName));
        }
        _forceReload = true;

        await Utilities.HandleFilterRuleValueChangedAsync(_grid, _applicationNameColumn,
            new ChangeEventArgs { Value = null });
        await _grid.Sort(_applicationNameColumn);
    }

    /// <summary>
    /// Gives the template the company name as "ClientRs" and returns true only when Validate is
    /// clicked.
    /// </summary>
    private async Task<bool> DissociateFolder(List<CollapsibleListItem> collapsibleListItems)
    {
        Dictionary<string, object> properties = new()
        {
            { "ClientRs", ViewModel.Model.CompanyName }
        };

        return (await ModalService.ShowModal(DissociateFolderTemplate,
            new ModalOptionsCollapsibleList(collapsibleListItems, properties, ModalType.Delete, Loc["ModalTitleDissociationFolderMessage"],
                new ModalCloseButton(true),
                new ModalButton(Loc["UnsaveCancelButtonText"], true, ModalButton.BoolResult(false), "btn-2 cta-2"),
                new ModalButton(Loc["Validate"], true, ModalButton.BoolResult(true), "btn-2 cta"))) as ModalResult<bool>).TypedState;
    }

    /// <summary>
    /// Bulk dissociation. Nothing happens if nothing is selected or if any selected row is
    /// Prescripteur-licensed.
    /// </summary>
    private async Task OnFoldersDissociation()
    {
        if (!_grid.SelectedRows.Any() || _grid.SelectedRows.Where(i => i.LicUse == FolderManagementType.Prescripteur).Any())
        {
            return;
        }

        var items = new List<CollapsibleListItem>();
        foreach (var folder in _grid.SelectedRows)
        {
            // Each group label is a localized sentence built from the application name and the
            // client's company name.
            items.Add(new CollapsibleListItem { GroupName = string.Format(Loc["CollapsibleSentence"], folder.ApplicationName, ViewModel.Model.CompanyName), Value = folder.FolderName });
        }

        bool result;
        // Picks the plural or singular modal only for the title; both modals use the same template
        // and properties.
        if (items.Count > 1)
        {
            result = await DissociateFolders(items);
        }
        else
        {
            result = await DissociateFolder(items);
        }
        if (!result)
        {
            return;
        }

        _grid?.ShowOverlay();

        // Detaches contacts for every selected folder id in one call.
        var response = await ViewModel.DetachContacts(_grid.SelectedRows.Select(f => f.FolderId).ToArray());

        _grid?.HideOverlay();

        if (!response)
        {
            await ModalService.ShowErrorModal(Loc["DissociateErrorModalText"],
                String.Format(Loc["DissociateErrorMultipleFolders"]));
        }
        _forceReload = true;

        await Utilities.HandleFilterRuleValueChangedAsync(_grid, _applicationNameColumn,
            new ChangeEventArgs { Value = null });
        await _grid.Sort(_applicationNameColumn);
    }

    private async Task<bool> DissociateFolders(List<CollapsibleListItem> collapsibleListItems)
    {
        Dictionary<string, object> properties = new()
        {
            { "ClientRs", ViewModel.Model.CompanyName }
        };

        return (await ModalService.ShowModal(DissociateFolderTemplate,
            new ModalOptionsCollapsibleList(collapsibleListItems, properties, ModalType.Delete, Loc["ModalTitleDissociationFoldersMessage"],
                new ModalCloseButton(true),
                new ModalButton(Loc["UnsaveCancelButtonText"], true, ModalButton.BoolResult(false),
                    "btn-2 cta-2"),
                new ModalButton(Loc["Validate"], true, ModalButton.BoolResult(true),
                    "btn-2 cta"))) as ModalResult<bool>).TypedState;
    }


    #endregion


    /// <summary>
    /// Called when a creation request succeeds. It closes the modal with a true result, then forces
    /// a reload the same way as the delete and dissociate actions.
    /// </summary>
    public async Task CreateFolderRequestSent(CreateFolderModel folder)
    {
        await ModalService.CloseModal(new ModalResult<bool>() { TypedState = true });
        StateHasChanged();
        _forceReload = true;
        await Utilities.HandleFilterRuleValueChangedAsync(_grid, _applicationNameColumn,
            new ChangeEventArgs { Value = null });
        await _grid.Sort(_applicationNameColumn);
    }

    /// <summary>
    /// Closes the creation modal with no reload.
    /// </summary>
    public async Task CancelCreateFolderRequest()
    {
        await ModalService.CloseModal(new ModalResult<bool>() { TypedState = true });
        StateHasChanged();
    }

    /// <summary>
    /// Expired rows are always disabled. Otherwise, once something is selected, rows whose LicUse
    /// differs from the first selected row are disabled. For example, after selecting a Client row,
    /// the Prescripteur rows cannot be added, so a selection always shares one licence use.
    /// </summary>
    public bool DisableLine(SaasFolderModel item)
    {
        if (item.ExpirationDate < DateTime.Now)
        {
            return true;
        }

        if (!_grid.SelectedRows.Any())
        {
            return false;
        }

        return item.LicUse != _grid.SelectedRows.First().LicUse;
    }

    /// <summary>
    /// Returns true once after an action, clearing _forceReload. After that it keeps returning true
    /// while a row has FolderId -1 or the last fetch reported folders still in process.
    /// </summary>
    public bool CanRefreshDataGrid()
    {
        if (_forceReload)
        {
            _forceReload = false;
            return true;
        }

        // _deletedFolders is filled by RemoteDataAsync on each page load.
        return _grid.Data.Any(s => s.FolderId == -1) || _deletedFolders.Any();
    }

    private bool IsLicenceExpired(SaasFolderModel row)
    {
        return row.ExpirationDate < DateTime.Now;
    }

    /// <summary>
    /// An empty selection disables both bulk buttons. The rows are then updated so each one's
    /// Selected flag matches the new selection.
    /// </summary>
    private void OnSelectionChange(IEnumerable<SaasFolderModel> selection)
    {
        if (!selection.Any())
        {
            DeleteFoldersDisabled = true;
            DissociateFoldersDisabled = true;
        }

        foreach (var folder in _grid.SelectedRows)
        {
            folder.Selected = selection.Contains(folder);
        }

        if (!selection.Any())
        {
            return;
        }

        // Only the first selected row is checked, which is enough because DisableLine keeps the
        // selection to a single licence use.
        if (ViewModel.ExpertTiersType.IsRvdSaas())
        {
            SetAvailableButtonRvd(selection.First());
        }

        if (ViewModel.ExpertTiersType.IsExpertSaas())
        {
            SetAvailableButtonExpert(selection.First());
        }
    }

    /// <summary>
    /// RVD rules: a Prescripteur row enables dissociate and disables delete, and any other row does
    /// the reverse.
    /// </summary>
    private void SetAvailableButtonRvd(SaasFolderModel saasFolder)
    {
        if (saasFolder.LicUse == FolderManagementType.Prescripteur)
        {
            DeleteFoldersDisabled = true;
            DissociateFoldersDisabled = false;
        }
        else
        {
            DeleteFoldersDisabled = false;
            DissociateFoldersDisabled = true;
        }
    }

    /// <summary>
    /// Expert rules: the reverse of the RVD case. A Prescripteur row enables delete, and any other
    /// row enables dissociate.
    /// </summary>
    private void SetAvailableButtonExpert(SaasFolderModel saasFolder)
    {
        if (saasFolder.LicUse == FolderManagementType.Prescripteur)
        {
            DeleteFoldersDisabled = false;
            DissociateFoldersDisabled = true;
        }
        else
        {
            DeleteFoldersDisabled = true;
            DissociateFoldersDisabled = false;
        }
    }

    #region DataGrid

    /// <summary>
    /// Page-size choices, recalculated from the total after each load.
    /// </summary>
    int[] _paginationIntValues = DatagridHelper.PaginationStartValues;
    private IEnumerable<int> _deletedFolders;

    /// <summary>
    /// Builds a PaginateQuery from the grid's paging, sort and filters. With no sort column it
    /// sorts by ApplicationName ascending, which maps to ArticleLabel. Any non-ascending direction
    /// becomes descending.
    /// </summary>
    private async Task<DataGridRemotePageResult<SaasFolderModel>> RemoteDataAsync(int skip, int take,
        IReadOnlyDictionary<string, DataGridRemoteFilter> filters, string sortedColumn, SortDirection? sortDirection,
        CancellationToken cancellationToken)
    {

        List<SortParameter> sorts = new();

        if (string.IsNullOrEmpty(sortedColumn))
        {
            sortedColumn = "ApplicationName";
            sortDirection = SortDirection.Ascending;
        }

        sorts.Add(new SortParameter(ModelPropertyNameToDtoPropertyName(sortedColumn),
            sortDirection == SortDirection.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));

        var fields = new List<Field>();

        foreach (var filter in filters)
        {
            // Each filter becomes a Field with the DTO property name, the converted condition and
            // the value as a string.
            fields.Add(new Field(ModelPropertyNameToDtoPropertyName(filter.Key),
                DatagridHelper.ConvertCondition(filter.Value.Condition), filter.Value.Value.ToString()));
        }

        var query = new PaginateQuery(skip, take, sorts, fields);

        // Refreshes the ids of folders still being processed before fetching the page;
        // CanRefreshDataGrid uses them.
        _deletedFolders = await ViewModel.GetProcessFoldersId();
        var response = IsRvd
            ? await ViewModel.GetClientsFoldersByRvd(SelectedLicence, query, cancellationToken)
            : await ViewModel.GetClientsFoldersByExpert(query, cancellationToken);
        // A null response becomes an empty page with a total of 0.
        if (response == null)
        {
            return new DataGridRemotePageResult<SaasFolderModel>(0, Array.Empty<SaasFolderModel>());
        }

        DataGridRemotePageResult<SaasFolderModel> result = new(response.TotalItems, response.Datas);
        _totalItem = result.TotalItems;
        // The total drives the page-size choices, and the re-render shows them.
        _paginationIntValues = DatagridHelper.CalculatePaginationIntArray(_totalItem);
        StateHasChanged();
        OnSearchingDatas = false;

        return result;
    }

    /// <summary>
    /// Maps grid column names to the server field names. For example, "FolderName" becomes
    /// "FolderLabel" and "ApplicationName" becomes "ArticleLabel". Any other name maps to an empty
    /// string.
    /// </summary>
    private static string ModelPropertyNameToDtoPropertyName(string modelPropertyName)
    {
        return modelPropertyName switch
        {
            nameof(SaasFolderModel.ApplicationName) => nameof(SaasFolderDto.ArticleLabel),
            nameof(SaasFolderModel.FolderName) => nameof(SaasFolderDto.FolderLabel),
            nameof(SaasFolderModel.NbCollabsAttached) => nameof(SaasFolderDto.NbCollabsAttached),
            nameof(SaasFolderModel.LicUse) => nameof(SaasFolderDto.LicUse),
            _ => string.Empty
        };
    }

    private async Task OnDataGridValueChanged(DataGridColumn<SaasFolderModel> filterContext,
        ChangeEventArgs value)
    {
        await Utilities.HandleFilterRuleValueChangedAsync(_grid, filterContext, value);
    }

    /// <summary>
    /// Marks a search as in progress and records the new value in the filter context before
    /// applying it to the grid.
    /// </summary>
    private async Task OnDataGridValueChangedWithFilterContext(DataGridColumn<SaasFolderModel> filterContext,
        ChangeEventArgs value,
        string propertyName)
    {
        OnSearchingDatas = true;
        UpdateFilterContext(value, propertyName);
        await OnDataGridValueChanged(filterContext, value);
    }

    void HandleFilterRuleValueChangedAsync(DataGrid<SaasFolderModel> grid, DataGridColumn<SaasFolderModel> filterContext,
        ChangeEventArgs value)
    {
        OnSearchingDatas = true;
        Utilities.HandleFilterRuleValueChangedAsync(grid, filterContext, value);
    }

    /// <summary>
    /// String input is converted by DatagridHelper using string as the property type. Non-string
    /// values, and null, are stored as they are.
    /// </summary>
    private void UpdateFilterContext(ChangeEventArgs value, string propertyName)
    {
        var type = value.Value?.GetType();
        Type propertyType = type;
        object newValue;
        if (type != null && propertyType == typeof(string))
        {
            newValue = DatagridHelper.GetValueChangedFromString(propertyType, value.Value as string);
        }
        else
        {
            newValue = value.Value;
        }
        _filterContext.SetValue(propertyName, newValue);
    }

    /// <summary>
    /// Bulk action buttons start disabled and are set by OnSelectionChange.
    /// </summary>
    bool DeleteFoldersDisabled = true;
    bool DissociateFoldersDisabled = true;

    private static string ShowLicenceStatusError(DiscoverySaasLicenceStatus licenceStatus)
    {
        return DatagridHelper.ShowLicenceStatusError(licenceStatus);
    }

    #endregion

    public void ResetFilter()
    {
        _filterContext.Reset();
    }

    /// <summary>
    /// Breadcrumb link to this client's detail page, built from PcfCodeClient.
    /// </summary>
    public Task<string> Url => Task.FromResult(string.Format(PageUrls.ExpertClientsListDetailClient, PcfCodeClient));

    private string GetFolderDetailsUrl(int folderId)
    {
        return string.Format(PageUrls.ExpertClientsListDetailDossier, PcfCodeClient, folderId.ToString());
    }

    /// <summary>
    /// Details are reachable only when licNumero is 0, the folder id is not -1, the folder has not
    /// expired and the expert SaaS is not expired. For example, (0, 12, a future date) gives true,
    /// while (0, -1, a future date) gives false.
    /// </summary>
    public bool CanAccessFolderDetails(int licNumero, int folderId, DateTime folderExpirationDate)
    {
        if (licNumero == 0 && folderId != -1 && folderExpirationDate > DateTime.Now &&
            !ViewModel.ExpertTiersType.IsExpiredExpertSaas())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Breadcrumb title: the localized title followed by the client's company name.
    /// </summary>
    public Task<string> Title => Task.FromResult($"{Loc["BreadcrumbTitle"]} {ViewModel.Model.CompanyName}");

    /// <summary>
    /// The three pages accepted as breadcrumb parents of this page.
    /// </summary>
    public IEnumerable<string> AllowedAncestorUrls
    {
        get
        {
            yield return PageUrls.ExpertClientsList;
            yield return PageUrls.SaasConsole;
            yield return PageUrls.Home;
        }
    }

    /// <summary>
    /// Calls the "SaasLaunchOpenFolder" JavaScript function with the configured ManageSaasUrl. The
    /// cast needs the in-process runtime, which Blazor WebAssembly provides.
    /// </summary>
    private void RunApplication()
    {
        ((IJSInProcessRuntime)JSRuntime).InvokeVoid("SaasLaunchOpenFolder", SoftwareOnlineUrl);
    }
}
