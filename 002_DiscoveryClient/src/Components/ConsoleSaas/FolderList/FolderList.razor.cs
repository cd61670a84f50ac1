/*
 * Backs a Blazor page that lists SaaS folders in a remotely paged data grid and runs the folder
 * creation, deletion and association dialogs. On initialisation it sets up the breadcrumb and
 * picks the grid options from the admin policy. Each page load goes through RemoteDataAsync, which
 * maps grid sort and filter names to DTO names, builds a PaginateQuery and refreshes the ids of
 * folders still being processed before fetching the page. Create and delete flows go through the
 * modal service, set ForceReload, then reset the application-name filter and sort to make the grid
 * fetch again. CanRefreshDataGrid consumes that flag.
 */
using Discovery.Dto.Enumerations;
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.Icon;
using Privivan.Common.Paginate;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Users;
using Discovery.Client.Extensions;
using Discovery.Client.Helpers;
using Discovery.Client.Shared;
using Discovery.ViewModels.ViewModel;
using Privivan.Common.Paginate;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;
using System.ComponentModel;
using System.Security.Claims;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Filter;
using Discovery.Client.Components.Navigation;
using Discovery.Dto.Saas;


namespace Discovery.Client.Components.ConsoleSaas.FolderList;

public partial class FolderList : ViewBase<IFolderListViewModel, SaasFolderModel>, IWithBreadcrumbPage
{
    private const string DataGridId = "folder-data-grid";

    /// <summary>
    /// Grid settings for non-admin users. They match the admin set except that selection boxes are
    /// hidden, so these users cannot select rows for bulk deletion.
    /// </summary>
    private readonly DataGridOptions _optionsNoAdmin = new()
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
        ShowLoaderOnRemoteLoading = true,
        AllowAutoRefresh = true,
        RefreshElapsedTime = 10
    };

    /// <summary>
    /// Grid settings for admin users: identical to the non-admin set except ShowSelectBoxes, which
    /// enables the row selection used by OnSelectionChange and OnFoldersDelete.
    /// </summary>
    private readonly DataGridOptions _optionsAdmin = new()
    {
        ItemsPerPage = DatagridHelper.PaginationStartValues,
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
    /// Holds the current inline filter values, written by UpdateFilterContext. FilterDisabled and
    /// CancelFilterClass are derived from whether it has anything to reset.
    /// </summary>
    private readonly FilterContext<SaasFolderModel> _filterContext = new();
    /// <summary>
    /// Set once by SelectOptionDatagrid during initialisation to one of the two readonly option
    /// instances above.
    /// </summary>
    private DataGridOptions _options;
    /// <summary>
    /// Page-size choices offered to the user. They start from the helper's start values and are
    /// recomputed from the total item count after each successful remote load.
    /// </summary>
    private int[]? _paginationIntValues = DatagridHelper.PaginationStartValues;
    /// <summary>
    /// Stays true while the selection is empty. Only OnSelectionChange sets it to false, on a
    /// non-empty selection.
    /// </summary>
    private bool _deleteFoldersDisabled = true;
    /// <summary>
    /// Ids returned by GetProcessFoldersId, reassigned on every remote load before the page itself
    /// is fetched. CanShowActions hides actions for these folders, and CanRefreshDataGrid keeps
    /// refreshing while the set is non-empty.
    /// </summary>
    private IEnumerable<int> _deletedFolders;

    /// <summary>
    /// Read from configuration on every access under the ManageSaasUrl key. It is handed to
    /// JavaScript by RunTrialVersionApplication.
    /// </summary>
    private string SoftwareOnlineUrl => Configuration["ManageSaasUrl"];

    /// <summary>
    /// The null-forgiving initialisers mean the grid and column are expected to be set before any
    /// handler below uses them.
    /// </summary>
    private DataGrid<SaasFolderModel> _grid = null!;
    /// <summary>
    /// Used as the refresh trigger after create and delete: clearing its filter and sorting on it
    /// makes the grid load again.
    /// </summary>
    private DataGridColumn<SaasFolderModel> _applicationNameColumn = null!;
    private int _totalItem;
    /// <summary>
    /// Cached result of the admin policy from SelectOptionDatagrid. It drives the delete action and
    /// the action column width and is not re-evaluated later.
    /// </summary>
    private bool _isUserAdmin;
    /// <summary>
    /// Only handed to JavaScript in OnAfterRender, and only when it is non-null.
    /// </summary>
    private DotNetObjectReference<FolderList>? _dotNetReference;

    /// <summary>
    /// Awaited by ApplyPolicy to obtain the current user's claims principal.
    /// </summary>
    [CascadingParameter] private Task<AuthenticationState> AuthenticationStateTask { get; set; } = null!;

    [Inject] private IStringLocalizer<FolderList> Loc { get; set; } = null!;
    [Inject] public INavigationService NavigationService { get; set; } = null!;
    [Inject] private IModalService ModalService { get; set; } = null!;
    [Inject] private IAuthorizationService AuthorizationService { get; set; } = null!;
    [Inject] private IJSRuntime JSRuntime { get; set; } = null!;
    [Inject] public IConfiguration Configuration { get; set; } = null!;

    /// <summary>
    /// Modal bodies supplied by the parent. They are null-forgiven when passed to the modal
    /// service, so a flow needs its template to be provided.
    /// </summary>
    [Parameter] public RenderFragment<IModalOptions>? AddFolderTemplate { get; set; }    
    [Parameter] public RenderFragment<IModalOptions>? DeleteFolderTemplate { get; set; }
    [Parameter] public RenderFragment<IModalOptions>? AssociateExpertTemplate { get; set; }
    [Parameter] public RenderFragment<IModalOptions>? AssociateRvdTemplate { get; set; }

    /// <summary>
    /// Adds the "loaded" class once the view model reports it is no longer loading.
    /// </summary>
    private string LoadedClass => ViewModel.IsLoading ? string.Empty : "loaded";

    private bool FilterDisabled => !_filterContext.CanReset();
    
    private string CancelFilterClass => !FilterDisabled ? "cancel-filter-cursor" : string.Empty;
    
    /// <summary>
    /// Set to true when a filter edit starts, and cleared at the end of a successful
    /// RemoteDataAsync.
    /// </summary>
    private bool OnSearchingDatas { get; set; }

    /// <summary>
    /// Permettra de forcer le rafraichissement du DataGrid si la politique est remplie
    /// </summary>
    private bool ForceReload { get; set; }

    #region Methods

    protected override async Task OnInitializedAsync()
    {
        // The base initialisation runs first. The breadcrumb setup then reads Title, which
        // evaluates the tier policies, and the grid options are chosen last, before the first
        // render uses _options.
        await base.OnInitializedAsync();
        await ((IWithBreadcrumbPage)this).SetupBreadcrumb();        
        await SelectOptionDatagrid();
    }

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        // JavaScript interop is only usable after rendering, so the reference is registered once
        // on the first render. The cast to IJSInProcessRuntime requires the in-process
        // (WebAssembly) runtime.
        if (firstRender && _dotNetReference != null)
        {
            ((IJSInProcessRuntime)JSRuntime).InvokeVoid("SetSaasFolderDotNetObject", _dotNetReference);
        }
    }

    private void ItemsPerPageChanged(int itemCount)
    {
        // Forwards the chosen page size to the grid. The null-conditional call does nothing if the
        // grid is not yet set.
        _grid?.ItemsPerPageChanged(itemCount);
    }

    private async Task<bool> ApplyPolicy(string policyName)
    {
        // Waits for the cascading authentication state, then evaluates the named policy against
        // that user. Only Succeeded is returned, so failure reasons are dropped.
        var authState = await AuthenticationStateTask;
        var user = authState.User;
        var result = await AuthorizationService.AuthorizeAsync(user, policyName);

        return result.Succeeded;
    }

    /// <summary>
    /// The policies are checked in order and the first match wins. A user satisfying both the
    /// expert and the RVD policy gets the expert title. A user satisfying neither gets the generic
    /// title.
    /// </summary>
    public async Task<string> CheckTierTypeForBreadCrum()
    {
        var IsIssiExpert = await ApplyPolicy("CheckTiersIsSaasExpert");
        if (IsIssiExpert)
        {
            return Loc["MyFoldersExpertBreadcrumbTitle"];
        }

        var IsRvd = await ApplyPolicy("CheckTiersIsSaasRvd");
        if (IsRvd)
        {
            return Loc["MyFoldersRvdBreadcrumbTitle"];
        }

        return Loc["MyFoldersBreadcrumbTitle"];
    }

    public async Task SelectOptionDatagrid()
    {
        // The admin policy is evaluated once here. The same result both caches _isUserAdmin and
        // selects the option set.
        var IsAdmin = await ApplyPolicy("CheckUserIsAdmin");
        _isUserAdmin = IsAdmin;
        if (IsAdmin)
        {
            _options = _optionsAdmin;
        }
        else
        {
            _options = _optionsNoAdmin;
        }
    }

    /// <summary>
    /// Réinitialise les filtres sur la datagrid
    /// </summary>
    public void ResetFilter()
    {
        _filterContext.Reset();
    }

    private async Task<DataGridRemotePageResult<SaasFolderModel>> RemoteDataAsync(int skip, int take,
        IReadOnlyDictionary<string, DataGridRemoteFilter> filters,
        string? sortedColumn, SortDirection? sortDirection,
        CancellationToken cancellationToken)
    {
        // With no sort column, the query falls back to ApplicationName ascending, which is sent as
        // ArticleLabel. For example, a FolderName descending sort is sent as FolderLabel with
        // ListSortDirection.Descending.
        var sortParameters = new List<SortParameter>();
        if (string.IsNullOrEmpty(sortedColumn))
        {
            sortedColumn = "ApplicationName";
            sortDirection = SortDirection.Ascending;
        }

        sortParameters.Add(new SortParameter(ModelPropertyNameToDtoPropertyName(sortedColumn),
            sortDirection == SortDirection.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));

        var fields = new List<Field>();
        // Each active filter becomes a Field with the DTO property name, the converted condition
        // and the value as text. For example, a filter on NbCollabsAttached with value 3 becomes a
        // Field for NbCollabsAttached with "3".
        foreach (var filter in filters)
        {
            fields.Add(new Field(
                ModelPropertyNameToDtoPropertyName(filter.Key),
                DatagridHelper.ConvertCondition(filter.Value.Condition),
                filter.Value.Value.ToString()
            ));
        }

        // skip and take come straight from the grid. For example, skip 20 and take 10 requests the
        // third page of ten rows.
        var paginateQuery = new PaginateQuery(skip, take, sortParameters, fields);

        // The processing ids are refreshed before the page is fetched, so the row action checks
        // during this render use data from the same load.
        _deletedFolders = await ViewModel.GetProcessFoldersId();
        var result = await ViewModel.Get(paginateQuery, cancellationToken);

        // A null result yields an empty page with a total of zero. The cached total and pagination
        // values keep their previous state in that case.
        if (result == null)
        {
            return new DataGridRemotePageResult<SaasFolderModel>(0, Array.Empty<SaasFolderModel>());
        }

        var datagridResult = new DataGridRemotePageResult<SaasFolderModel>(result.TotalItems, result.Datas);
        // The total is cached and the page-size choices are recomputed from it.
        _totalItem = datagridResult.TotalItems;
        _paginationIntValues = DatagridHelper.CalculatePaginationIntArray(_totalItem);

        // Re-renders with the new total and pagination values, then clears the searching flag for
        // the next render.
        StateHasChanged();
        OnSearchingDatas = false;

        return datagridResult;
    }

    private static string ModelPropertyNameToDtoPropertyName(string modelPropertyName)
    {
        // Translates grid column names to the DTO property names expected by the paginated query.
        // Any other name maps to an empty string.
        return modelPropertyName switch
        {
            nameof(SaasFolderModel.ApplicationName) => nameof(DiscoveryDtoCabinetFolderListing.ArticleLabel),
            nameof(SaasFolderModel.FolderName) => nameof(DiscoveryDtoCabinetFolderListing.FolderLabel),
            nameof(SaasFolderModel.NbCollabsAttached) => nameof(DiscoveryDtoCabinetFolderListing.NbCollabsAttached),

            _ => string.Empty
        };
    }

    private void OnSelectionChange(IEnumerable<SaasFolderModel> selection)
    {
        // An empty selection only disables bulk deletion and leaves the items' Selected flags
        // untouched.
        if (!selection.Any())
        {
            _deleteFoldersDisabled = true;
            return;
        }

        // The view model is enumerated as the current items. Each item's Selected flag is set from
        // membership in the grid selection.
        foreach (var item in (ViewModel as IEnumerable<SaasFolderModel>)!)
        {
            item.Selected = selection.Contains(item);
        }

        _deleteFoldersDisabled = false;
    }

    /// <summary>
    /// Mets à jour les infos sur la DataGrid en fonction des informations renseignées dans les filtres
    /// </summary>
    /// <param name="filterContext">La colonne dont le filtre à changé</param>
    /// <param name="value">La valeur de l'argument</param>
    private async Task OnDataGridValueChanged(DataGridColumn<SaasFolderModel> filterContext, ChangeEventArgs value)
    {
        await _grid.HandleFilterRuleValueChangedAsync(filterContext, value);
    }

    /// <summary>
    /// Mets à jour les datagrid en fonction des informations renseignée dans les filtres
    /// Mets à jour les propriétés du filtre contextuel
    /// </summary>
    /// <param name="filterContext">Le filtre contextuel</param>
    /// <param name="value">La valeur à mettre à jour</param>
    /// <param name="propertyName">Le nom de la propriété concernée</param>
    private async Task OnDataGridValueChangedWithFilterContext(DataGridColumn<SaasFolderModel> filterContext,
        ChangeEventArgs value, string propertyName)
    {
        // The searching flag is raised before the filter context and the grid are updated, and
        // RemoteDataAsync lowers it once the new page arrives.
        OnSearchingDatas = true;
        UpdateFilterContext(value, propertyName);
        await OnDataGridValueChanged(filterContext, value);
    }

    private void UpdateFilterContext(ChangeEventArgs value, string propertyName)
    {
        // String input is converted by the helper using the default date-time formats. Any other
        // value, including null, is stored in the filter context unchanged.
        var type = value.Value?.GetType();
        object? valueToSet;

        if (type != null && type == typeof(string))
        {
            valueToSet = DatagridHelper.GetValueChangedFromString(type, value.Value as string,
                DatagridHelper.DefaultDateTimeFormats);
        }
        else
        {
            valueToSet = value.Value;
        }

        // Mise à jour du filterContext concerné pour la mise à jour des propriétés
        _filterContext.SetValue(propertyName, valueToSet);
    }

    /// <summary>
    /// Affiche la modale de création d'un nouveau dossier
    /// </summary>
    private void OnFolderCreation()
    {
        // Callback de fermeture de la modale
        static Task<bool> closeModalFunction(IModalOptions options)
        {
            if (options.Properties.TryGetValue("ViewModel", out var viewModelFromView)
                && viewModelFromView is CreateFolderViewModel createFolderViewModel)
            {
                return Task.FromResult(true);
            }

            return Task.FromResult(true);
        }

        // The close button's result reports TypedState as the negation of CanSave on the
        // CreateFolderViewModel found in the modal properties. For example, a form that can be
        // saved yields false. Without that view model the result is true.
        var modalOptions = new ModalOptions(ModalType.Form, Loc["FolderCreation"],
            new ModalButton("close", closeModalFunction, static (options, _) =>
            {
                if (options.Properties.TryGetValue("ViewModel", out var viewModelFromView)
                    && viewModelFromView is CreateFolderViewModel createFolderViewModel)
                {
                    return Task.FromResult<IModalResult>(new ModalResult<bool>
                    {
                        TypedState = !createFolderViewModel.CanSave()
                    });
                }

                return Task.FromResult<IModalResult>(new ModalResult<bool>
                {
                    TypedState = true
                });
            }, "btn-round s cta-3 material-icons close"))
        {
            // Empêche l'overflow du menu dropdown sur la modale
            CssClass = MediaQueries.IsMobile ? "" : "reset-overflow"
        };

        // The returned task is not awaited, so this method does not read the modal's result
        // itself.
        ModalService.ShowModal(AddFolderTemplate!, modalOptions);
    }

    private async Task OnFoldersDelete()
    {
        // Sécurité
        if (!_grid!.SelectedRows.Any()) return;

        // ids is a deferred query, so Count, FirstOrDefault and ToArray each enumerate
        // SelectedRows again.
        var ids = _grid!.SelectedRows.Select(static l => l.FolderId);
        // S'il n'y qu'un dossier
        if (ids.Count() == 1)
        {
            // A single selection is delegated to OnFolderDelete, which uses the single-folder
            // title and error text. It returns early if the row is no longer in the grid data.
            var folderItemToDelete = _grid.Data?.FirstOrDefault(d => d.FolderId == ids.FirstOrDefault());
            if (folderItemToDelete is null) return;

            await OnFolderDelete(folderItemToDelete.FolderId, folderItemToDelete.FolderName);

            return;
        }

        // Sinon
        var collapsibleListItems = new List<CollapsibleListItem>();
        // For several folders, the confirmation lists each folder name grouped under its
        // application name.
        foreach (var folder in _grid.SelectedRows)
        {
            collapsibleListItems.Add(new CollapsibleListItem
            {
                GroupName = folder.ApplicationName,
                Value = folder.FolderName
            });
        }

        var validation = await DeleteFolders(collapsibleListItems);

        // A false answer, from Cancel, leaves everything unchanged.
        if (!validation) return;

        // An overlay covers the grid for the duration of the delete call.
        _grid?.ShowOverlay();
        var result = await ViewModel.DeleteFolders(ids.ToArray());
        _grid?.HideOverlay();

        // A failed deletion shows an error, but the refresh below still runs so the grid reflects
        // the server state.
        if (!result)
        {
            await ModalService.ShowErrorModal(Loc["DeleteErrorModalText"],
                string.Format(Loc["DeleteErrorMultipleFolders"]));
        }
        
        // Makes the next CanRefreshDataGrid return true. Clearing the application-name filter and
        // sorting on that column then makes the grid load again.
        ForceReload = true;

        // Refresh de la datagrid
        await _grid.HandleFilterRuleValueChangedAsync(_applicationNameColumn, new ChangeEventArgs { Value = null });
        await _grid.Sort(_applicationNameColumn);
    }

    /// <summary>
    /// Affiche la modale de suppression des dossiers
    /// </summary>
    private async Task<bool> DeleteFolders(List<CollapsibleListItem> collapsibleListItems)
    {
        // Shows the delete confirmation, where Cancel yields false and Validate yields true, then
        // returns the TypedState of the boolean modal result.
        return ((await ModalService.ShowModal(DeleteFolderTemplate!,
                    new ModalOptionsCollapsibleList(collapsibleListItems, ModalType.Delete,
                        Loc["ModalTitleDeleteFoldersMessage"],
                        new ModalCloseButton(), new ModalButton(Loc["UnsaveCancelButtonText"], true,
                            ModalButton.BoolResult(false), "btn-2 cta-2"),
                        new ModalButton(Loc["Validate"], true, ModalButton.BoolResult(true), "btn-2 cta"))))
                as ModalResult<bool>)!
            .TypedState;
    }

    private async Task OnFolderDelete(int folderId, string folderName)
    {
        var collapsibleListItems = new List<CollapsibleListItem>
        {
            new()
            {
                // The group name is taken from the grid row with the matching id.
                GroupName = _grid.Data.Where(w => w.FolderId.Equals(folderId))
                    .Select(s => s.ApplicationName).First(),
                Value = folderName
            }
        };

        _ = collapsibleListItems.OrderBy(ob => ob.GroupName);

        var validation = await DeleteFolder(collapsibleListItems);

        if (!validation) return;

        // The row is looked up again after the confirmation, and nothing is deleted if it is no
        // longer in the grid data.
        var folderItemToDelete = _grid.Data?.FirstOrDefault(f => f.FolderId == folderId);
        if (folderItemToDelete is null) return;

        _grid?.ShowOverlay();
        // Uses the same bulk delete call as OnFoldersDelete, with a one-element id array.
        var isFolderDeleted = await ViewModel.DeleteFolders(new[] { folderId });
        _grid?.HideOverlay();

        if (!isFolderDeleted)
        {
            await ModalService.ShowErrorModal(Loc["DeleteErrorModalText"],
                string.Format(Loc["DeleteErrorSingleFolder"], folderName));
        }
        
        // Same refresh sequence as the bulk delete: set the flag, clear the application-name
        // filter, sort.
        ForceReload = true;

        // Refresh de la datagrid
        await _grid.HandleFilterRuleValueChangedAsync(_applicationNameColumn, new ChangeEventArgs { Value = null });
        await _grid.Sort(_applicationNameColumn);
    }

    private async Task<bool> DeleteFolder(List<CollapsibleListItem> collapsibleListItems)
    {
        // Same confirmation dialog as DeleteFolders but with the single-folder title.
        return ((await ModalService.ShowModal(DeleteFolderTemplate!,
                    new ModalOptionsCollapsibleList(collapsibleListItems, ModalType.Delete,
                        Loc["ModalTitleDeleteFolderMessage"],
                        new ModalCloseButton(), new ModalButton(Loc["UnsaveCancelButtonText"], true,
                            ModalButton.BoolResult(false), "btn-2 cta-2"),
                        new ModalButton(Loc["Validate"], true, ModalButton.BoolResult(true), "btn-2 cta"))))
                as ModalResult<bool>)!
            .TypedState;
    }

    /// <summary>
    /// Annule la création du dossier
    /// </summary>
    public async Task CancelCreateFolderRequest()
    {
        // Closes the open modal with a true result, then re-renders the page.
        await ModalService.CloseModal(new ModalResult<bool>() { TypedState = true }, false);
        StateHasChanged();
    }

    /// <summary>
    /// Effectue la création d'un dossier
    /// </summary>
    /// <param name="folder"></param>
    public async Task CreateFolderRequestSent(CreateFolderModel folder)
    {
        // After closing the creation modal, the grid is forced to reload so the new folder
        // appears. Until the server assigns its id, it is shown with FolderId -1.
        await ModalService.CloseModal(new ModalResult<bool>() { TypedState = true }, false);
        StateHasChanged();

        ForceReload = true;

        // Refresh de la datagrid
        await _grid.HandleFilterRuleValueChangedAsync(_applicationNameColumn, new ChangeEventArgs { Value = null });
        await _grid.Sort(_applicationNameColumn);
    }

    /// <summary>
    /// Ferme la modale d'association à un expert
    /// </summary>
    public async Task CancelAssociateExpertRequest()
    {
        await ModalService.CloseModal(new ModalResult<bool>() { TypedState = true }, false);
        StateHasChanged();
    }

    /// <summary>
    /// Closes the association modal, then confirms the association with the expert's firm name
    /// inserted into the localized text.
    /// </summary>
    public async Task AssociateExpertRequestSent(ExpertModel expert)
    {
        await ModalService.CloseModal(new ModalResult<bool>() { TypedState = true }, false);
        StateHasChanged();
        await ModalService.ShowSuccessModal(Loc["AssociationCreatedTitle"],
            string.Format(Loc["AssociationPopupText"], expert.FirmName));
    }

    /// <summary>
    /// Ferme la modale d'association à un revendeur et affiche la confirmation
    /// </summary>
    public async Task AssociateRvdRequestSent(RevendeurModel rvd)
    {
        // Same flow as the expert association, with the reseller's firm name.
        await ModalService.CloseModal(new ModalResult<bool>() { TypedState = true }, false);
        StateHasChanged();
        await ModalService.ShowSuccessModal(Loc["AssociationCreatedTitle"],
            string.Format(Loc["AssociationPopupText"], rvd.FirmName));
    }

    /// <summary>
    /// Affiche la modale d'association d'un client à un expert
    /// </summary>
    private void OnExpertAssociation()
    {
        // Callback de fermeture de la modale
        async Task<bool> closeModalFunction(IModalOptions options)
        {
            // When the association form holds savable input, closing asks for confirmation. Exit
            // returns true and lets the modal close, while Stay returns false and keeps it open.
            // In every other case closing proceeds.
            if (options.Properties.TryGetValue("ViewModel", out var viewModelFromView)
                && viewModelFromView is ClientExpertAssociationViewModel createFolderExpertAssociationModel)
            {
                if (createFolderExpertAssociationModel.CanSave())
                {
                    var modalOptions = new ModalOptions(ModalType.Delete, Loc["UnsaveTitle"],
                        new ModalCloseButton(),
                        new ModalButton(Loc["UnsaveExitButtonText"], true, ModalButton.BoolResult(true),
                            "btn-2 cta-2"),
                        new ModalButton(Loc["UnsaveStayButtonText"], true, ModalButton.BoolResult(false),
                            "btn-2 cta"));
                    var modal = await ModalService.ShowModal(a => builder => builder.AddContent(0,
                            Loc["PreferencesCenterUnsavedPopupText"]), modalOptions)
                        as ModalResult<bool>;

                    return modal!.TypedState;
                }
            }

            return true;
        }

        // The close result's TypedState is the negation of CanSave, so a form with savable input
        // reports false.
        var expertModalButton = new ModalButton("close", closeModalFunction,
            static (options, _) =>
            {
                if (options.Properties.TryGetValue("ViewModel", out var viewModelFromView)
                    && viewModelFromView is ClientExpertAssociationViewModel expertAssociationViewModel)
                {
                    return Task.FromResult<IModalResult>(
                        new ModalResult<bool> { TypedState = !expertAssociationViewModel.CanSave() });
                }

                return Task.FromResult<IModalResult>(
                    new ModalResult<bool> { TypedState = true });
            },
            "btn-round s cta-3 material-icons close");

        var model = new ModalOptions(ModalType.Form, Loc["AssociateClientExpert"],
            expertModalButton)
        {
            // Empêche l'overflow du menu dropdown sur la modale
            CssClass = MediaQueries.IsMobile ? "" : "reset-overflow"
        };

        // Shown without awaiting. The success message comes from AssociateExpertRequestSent.
        ModalService.ShowModal(AssociateExpertTemplate!, model);
    }

    private void OnRvdAssociation()
    {
        // Callback de fermeture de la modale
        async Task<bool> closeModalFunction(IModalOptions options)
        {
            // Same unsaved-changes guard as the expert association, applied to the reseller
            // association view model.
            if (options.Properties.TryGetValue("ViewModel", out var viewModelFromView)
                && viewModelFromView is ClientRvdAssociationViewModel createFolderViewModel)
            {
                if (createFolderViewModel.CanSave())
                {
                    var modalOptions = new ModalOptions(ModalType.Delete, Loc["UnsaveTitle"],
                        new ModalCloseButton(),
                        new ModalButton(Loc["UnsaveExitButtonText"], true, ModalButton.BoolResult(true),
                            "btn-2 cta-2"),
                        new ModalButton(Loc["UnsaveStayButtonText"], true, ModalButton.BoolResult(false),
                            "btn-2 cta"));
                    var modal = await ModalService.ShowModal(a => builder => builder.AddContent(0,
                            Loc["PreferencesCenterUnsavedPopupText"]), modalOptions)
                        as ModalResult<bool>;

                    return modal!.TypedState;
                }
            }

            return true;
        }

        var rvdssociationModalButton = new ModalButton("close", closeModalFunction,
            static (options, _) =>
            {
                // The close result's TypedState is the negation of CanSave on the reseller
                // association view model, or true when that view model is absent.
                if (options.Properties.TryGetValue("ViewModel", out var viewModelFromView)
                    && viewModelFromView is ClientRvdAssociationViewModel rvdAssociationViewModel)
                {
                    return Task.FromResult<IModalResult>(
                        new ModalResult<bool> { TypedState = !rvdAssociationViewModel.CanSave() });
                }

                return Task.FromResult<IModalResult>(new ModalResult<bool> { TypedState = true });
            },
            "btn-round s cta-3 material-icons close");

        var model = new ModalOptions(ModalType.Form, Loc["AssociateClientRvd"],
            rvdssociationModalButton)
        {
            // Empêche l'overflow du menu dropdown sur la modale
            CssClass = MediaQueries.IsMobile ? "" : "reset-overflow"
        };

        // Shown without awaiting. The success message comes from AssociateRvdRequestSent.
        ModalService.ShowModal(AssociateRvdTemplate!, model);
    }

    /// <summary>
    /// Retourne l'url des folder details
    /// </summary>
    /// <param name="folderId">l'id du dossier</param>
    /// <returns></returns>
    private static string GetFolderDetailsUrl(int folderId)
    {
        // Inserts the id as text into the FolderDetails URL template. For example, id 42 replaces
        // the first placeholder with "42".
        return string.Format(PageUrls.FolderDetails, folderId.ToString());
    }

    /// <summary>
    /// Retourne un booléen si la licence est expirée 
    /// </summary>
    /// <param name="row">Model du dossier SaaS</param>
    /// <returns>booleen si licence expirée</returns>
    private static bool IsLicenceExpired(SaasFolderModel row)
    {
        // A licence counts as expired only when its date is strictly before the local current
        // time. A null expiration date compares false, so it is not treated as expired.
        return row.ExpirationDate < DateTime.Now;
    }

    /// <summary>
    /// Affiche les différentes erreurs en fonction du code erreur
    /// </summary>
    /// <param name="licenceStatus">Le statut de la licence</param>
    /// <returns>Message d'erreur</returns>
    private string ShowLicenceStatusError(DiscoverySaasLicenceStatus licenceStatus)
    {
        // Maps each known licence status to its localized message. Any other status falls back to
        // the default error text.
        return licenceStatus switch
        {
            DiscoverySaasLicenceStatus.EnAttente => Loc["LicStatusEnAttente"],
            DiscoverySaasLicenceStatus.ClotSaas => Loc["LicStatusClosSaas"],
            DiscoverySaasLicenceStatus.PotentialLicenceNotUsed => Loc["LicStatusPotNotUsed"],
            DiscoverySaasLicenceStatus.NotUsed => Loc["LicStatusNotUsed"],
            DiscoverySaasLicenceStatus.NeedPatch => Loc["LicStatusNeedPatch"],
            DiscoverySaasLicenceStatus.NotActive => Loc["LicStatusNotActive"],
            DiscoverySaasLicenceStatus.Cancelled => Loc["LicStatusCancelled"],
            _ => Loc["LicStatusDefaultError"]
        };
    }

    public static bool DisableLine(SaasFolderModel row)
    {
        // The checks are independent and any one disables the row. For example, a folder whose
        // licence use is the prescriber value is disabled even if its licence is still valid. A
        // null expiration date does not trigger the first check.
        if (row.ExpirationDate < DateTime.Now)
        {
            return true;
        }

        if (row.LicUse.Equals(FolderManagementType.Prescripteur.Value))
        {
            return true;
        }

        // Quand le dossier est en cours de création
        if (row.FolderId == -1)
        {
            return true;
        }

        return false;
    }

    public static bool CanAccessFolderDetails(int licNumero, int folderId, DateTime folderExpirationDate)
    {
        // All three conditions must hold: licNumero of 0, an id other than -1, and an expiration
        // strictly after now. For example, (0, 15, tomorrow) returns true, while (3, 15, tomorrow)
        // or (0, -1, tomorrow) returns false.
        if (licNumero == 0 && folderId != -1 && folderExpirationDate > DateTime.Now)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Permet de connaitre si la datagrid est disponible au refresh
    /// </summary>
    /// <returns></returns>
    public bool CanRefreshDataGrid()
    {
        // ForceReload is one-shot: reading it here resets it, so a single create or delete causes
        // one forced refresh.
        if (ForceReload)
        {
            ForceReload = false;
            return true;
        }
        
        // Otherwise, refreshing continues while any row is still being created (id -1) or any
        // folder is still listed as processing.
        return _grid.Data.Any(s => s.FolderId == -1) || _deletedFolders.Any();
    }

    /// <summary>
    /// Permet de connaitre si les actions sont disponibles sur le dossier
    /// </summary>
    /// <param name="model">le model de la collab saas</param>
    /// <returns></returns>
    private bool CanShowActions(SaasFolderModel model)
    {
        // Both nullable fields must be present. CanShowActions passes the numeric licence status
        // as licNumero, so only a status value of 0 can pass, and folders still in the processing
        // list are then excluded.
        if (model.LicenceStatus != null 
            && model.ExpirationDate != null 
            && CanAccessFolderDetails((int)model.LicenceStatus, model.FolderId, (DateTime)model.ExpirationDate))
        {
            return !_deletedFolders.Contains(model.FolderId);
        }
        return false;
    }

    private bool CanShowDeleteAction(SaasFolderModel model)
    {
        // The delete action is limited to admins and to folders whose licence use equals the
        // client value.
        return _isUserAdmin && model.LicUse.Equals(FolderManagementType.Client.Value);
    }
    
    private string ActionColumnWidth()
    {
        // Admins get room for two action buttons and other users for one.
        return DatagridHelper.ActionColumnWidth(_isUserAdmin ? 2 : 1);
    }
    #endregion

    #region OpenSoftware

    private void RunTrialVersionApplication()
    {
        ((IJSInProcessRuntime)JSRuntime).InvokeVoid("SaasLaunchOpenFolder", SoftwareOnlineUrl);
    }

    #endregion


    #region IWithBreadcrumbPage

    /// <summary>
    /// Title is expression-bodied, so every read re-evaluates the tier policies and returns a new
    /// task.
    /// </summary>
    public Task<string> Url => Task.FromResult(PageUrls.Myfolders);
    public Task<string> Title => CheckTierTypeForBreadCrum();

    public IEnumerable<string> AllowedAncestorUrls
    {
        // Yields the SaaS console URL and then the home URL, in that order, as the pages this
        // breadcrumb may follow.
        get
        {
            yield return PageUrls.SaasConsole;
            yield return PageUrls.Home;
        }
    }

    #endregion
}
