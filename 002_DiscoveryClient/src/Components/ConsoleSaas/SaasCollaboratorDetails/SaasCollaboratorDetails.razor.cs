/*
 * Shows one collaborator's SaaS folders in a data grid with two tabs, and lets the user open a
 * folder's detail page or a modal that manages the collaborator. On start it reads the breadcrumb,
 * passes the cascading Email to the view model, picks the starting tab and loads the user's
 * information. The grid pages, sorts and filters remotely through RemoteDataAsync, which turns
 * grid sorts and filters into a PaginateQuery with DTO field names and asks the view model for one
 * page. Filter edits go both to _filterContext, which drives the cancel-filter button, and to the
 * grid. The tab flag IsSelectedCollabTab is shared by the page query, tab switching and navigation
 * to the attribution page.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.ViewModels.ViewModel;
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Privivan.Common.Paginate;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.UserInformations.PersonalInformations;
using Discovery.Client.Components.Users;
using Discovery.Client.Helpers;
using Discovery.Client.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Discovery.Client.Components.Filter;
using Discovery.Client.Components.Navigation;
using Discovery.Client.Components.Spacers;
using ZalnoMex.Blazor.MVVM;
using System.ComponentModel;
using System.Linq.Expressions;
using Discovery.Dto.Enumerations;
using GridCondition = Privivan.Blazor.Components.Condition;
using PaginateCondition = Privivan.Common.Paginate.Condition;

namespace Discovery.Client.Components.ConsoleSaas.SaasCollaboratorDetails;

public partial class SaasCollaboratorDetails : ViewBase<ISaasCollaboratorDetailsViewModel, SaasCollaboratorDetailsModel>, IWithBreadcrumbPage
{
    #region Inject

    [Inject]
    public IStringLocalizer<SaasCollaboratorDetails> Loc { get; set; }

    /// <summary>
    /// Supplies the texts for the unsaved-changes confirmation in OnBeforeClickInternal.
    /// </summary>
    [Inject]
    private IStringLocalizer<PersonalInformation> PersonalInfoLoc { get; set; }

    [Inject]
    private IStringLocalizer<UsersList> UsersListLoc { get; set; }

    [Inject]
    private IStringLocalizer<Discovery.Client.Pages.UserInformations> UserInfoLoc { get; set; }

    /// <summary>
    /// Supplies the title of the Home node that GetFolderDetailsUrl puts first when it rebuilds the
    /// breadcrumb.
    /// </summary>
    [Inject]
    private IStringLocalizer<Discovery.Client.Pages.Home> LocHome { get; set; }

    [Inject]
    private IModalService ModalService { get; set; }

    [Inject]
    public INavigationService NavigationService { get; set; }

    [Inject]
    private IJSRuntime JSRuntime { get; set; }

    [Inject]
    private NavigationManager nav { get; set; }

    #endregion

    #region Parameters

    /// <summary>
    /// Copied into ViewModel.Email during initialisation, and used in the breadcrumb Url and Title.
    /// </summary>
    [CascadingParameter(Name = "Email")]
    public string Email { get; set; }

    /// <summary>
    /// Used only when the user comes back from this collaborator's attribution page as an RVD or
    /// expert SaaS user; it then decides which tab opens.
    /// </summary>
    [Parameter]
    public bool IsMyCollabs { get; set; }

    /// <summary>
    /// When true, the tab flag sent to GetFoldersByContact is inverted.
    /// </summary>
    [Parameter]
    public bool IsClientFolder { get; set; }

    /// <summary>
    /// Content of the management modal opened by OnManagedSaasCollaborators.
    /// </summary>
    [Parameter]
    public RenderFragment<IModalOptions> ManagedUserTemplate { get; set; }

    [Parameter]
    public RenderFragment<IModalOptions> UnsavedModalContent { get; set; }

    /// <summary>
    /// Receives the selected tab just before OnClickFoldersAssign navigates away, so the parent can
    /// hold it; the parent must supply it.
    /// </summary>
    [Parameter]
    public Action<bool> SetParam { get; set; }

    #endregion

    #region Fields    

    /// <summary>
    /// Grid settings: remote filtering with a 300 ms timeout, auto refresh, and pagination capped
    /// at 7 page buttons.
    /// </summary>
    readonly DataGridOptions _options = new()
    {
        ItemsPerPage = DatagridHelper.PaginationStartValues,
        IsExtended = true,
        ExtendedRows = true,

        ShowSelectBoxes = false,
        DisableRowSelection = true,
        ShowSearchBar = false,
        HidePagination = false,
        PreviousPageLabel = @"<div class=""material-icons"">keyboard_arrow_left</div>",
        NextPageLabel = @"<div class=""material-icons"">keyboard_arrow_right</div>",
        ShowHeader = true,
        HidePageEntries = true,
        InlineFilters = true,
        ShowLoader = false,
        RemoteFiltering = true,
        MaxPaginationElement = 7,
        ShowLoaderOnRemoteLoading = true,
        RemoteFilteringMillisecondTimeout = 300,
        RefreshElapsedTime = 10,
        AllowAutoRefresh = true
    };

    private NavMenuMobile _navMenuMobile;
    /// <summary>
    /// Filled from the markup; null until the grid has rendered.
    /// </summary>
    private DataGrid<SaasFolderModel> _grid;
    /// <summary>
    /// ChangeDatagrid sends an empty filter change on this column to make the grid reload.
    /// </summary>
    private DataGridColumn<SaasFolderModel> _lastNameColumn;
    /// <summary>
    /// Page-size choices, recomputed from the total item count after each page loads.
    /// </summary>
    private int[] _paginationIntValues = DatagridHelper.PaginationStartValues;
    private int _totalItem;
    /// <summary>
    /// Holds the typed filter values so the page can tell whether there is anything to reset.
    /// </summary>
    private FilterContext<SaasFolderModel> _filterContext = new();

    /// <summary>
    /// True shows the collaborator tab, false the other tab.
    /// </summary>
    private bool IsSelectedCollabTab { get; set; } = true;

    /// <summary>
    /// Read before SetupBreadcrumb runs, so it keeps the trail's last URL as it was on arrival.
    /// </summary>
    private string _lastBreadcrumbUrl { get; set; }

    private const string _dataGridId = "collaborator-detail-data-grid";
    private string LoadedClass => ViewModel.IsLoading ? "loaded" : string.Empty;
    private string MyCollabsBtnClass => IsSelectedCollabTab ? "tab-selected" : "tab-not-selected";
    private string IsExternalCollabBtnClass => IsSelectedCollabTab ? "tab-not-selected" : "tab-selected";

    private bool OnSearchingDatas { get; set; }
    /// <summary>
    /// True when the filter context holds nothing to reset; the cancel button then loses its
    /// pointer-cursor class.
    /// </summary>
    private bool FilterDisabled => !_filterContext.CanReset();
    private string CancelFilterClass => FilterDisabled ? @"cancel-filter" : "cancel-filter cancel-filter-cursor";

    #endregion

    #region Methods

    private void ItemsPerPageChanged(int itemCount)
    {
        // Null-conditional because the grid reference is not set before the first render.
        _grid?.ItemsPerPageChanged(itemCount);
    }

    /// <summary>
    /// Set once after the first render so that the first CanRefreshDataGrid check reloads.
    /// </summary>
    private bool _forceReload { get; set; }

    private void ScrollToPaginationButtons()
    {
        (JSRuntime as IJSInProcessRuntime)!.InvokeVoid("scrollToYByQuerySelector", ".pagination", null, null, null, "instant");
    }

    private Dictionary<string, string> ManagementType;

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // Maps each FolderManagementType value to its localized label.
        ManagementType = new()
        {
            { FolderManagementType.Tous.Value, Loc["AllFileManagement"] },
            { FolderManagementType.Prescripteur.Value, Loc["ExpertFileManagement"] },
            { FolderManagementType.Client.Value, Loc["ClientFileManagement"] },
        };
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Last() needs at least one breadcrumb node, or it throws.
        _lastBreadcrumbUrl = NavigationService.Breadcrumb.Last().Url;


        await ((IWithBreadcrumbPage)this).SetupBreadcrumb();

        // Must come before the tab choice, which formats the attribution URL with ViewModel.Email.
        ViewModel.Email = Email;
        IsSelectedCollabTab = IsSelectedCollabTabFunc();
        // Cleared after the tab choice, so the return-from-client-folder hint is used only once.
        NavigationService.NameOfLastPageUrl = string.Empty;
        await ViewModel.LoadUserInfo();
    }

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);
        if (firstRender)
        {
            _forceReload = true;
        }
    }

    private bool IsSelectedCollabTabFunc()
    {
        if (!string.IsNullOrEmpty(NavigationService.NameOfLastPageUrl) && NavigationService.NameOfLastPageUrl.Equals("ExpertClientsListDetailDossier"))
        {
            // Coming back from a client-folder detail page (the name FolderDetails sets when a
            // collaborator is opened from a client folder) opens the client-folders tab, so the
            // user lands on the list they left.
            return false;
        }
        else if (_lastBreadcrumbUrl.Equals(string.Format(PageUrls.MyCollabsAttributionFolders, ViewModel.Email)))
        {
            // For example, an expert SaaS user returning from MyCollabsAttributionFolders for this
            // email gets the tab given by IsMyCollabs; every other case ends on the collaborator
            // tab.
            if (ViewModel.UserSaasTiersType.IsRvdSaas() || ViewModel.UserSaasTiersType.IsExpertSaas())
            {
                return IsMyCollabs;
            }
        }

        return true;
    }

    /// <summary>
    /// Builds one page query for the grid. With no sort column it sorts by ApplicationName
    /// ascending, which is sent as ArticleLabel. Any direction other than Ascending, null included,
    /// becomes Descending.
    /// </summary>
    private async Task<DataGridRemotePageResult<SaasFolderModel>?> RemoteDataAsync(int skip, int take,
        IReadOnlyDictionary<string, Privivan.Blazor.Components.DataGridRemoteFilter> filters,
        string sortedColumn,
        SortDirection? sortDirection,
        CancellationToken cancellationToken)
    {
        List<SortParameter>? sorts = new();
        if (string.IsNullOrEmpty(sortedColumn))
        {
            sortedColumn = nameof(SaasFolderModel.ApplicationName);
            sortDirection = SortDirection.Ascending;
        }
        sorts.Add(new SortParameter(ModelPropertyNameToDtoPropertyName(sortedColumn),
            sortDirection == SortDirection.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));

        var fields = new List<Field>();
        foreach (var filter in filters)
        {
            // Each grid filter becomes a Field with the DTO column name, the converted condition
            // and the value as text; a property without a mapping gets an empty name.
            fields.Add(
                new Field(
                    ModelPropertyNameToDtoPropertyName(filter.Key),
                    ConvertCondition(filter.Value.Condition),
                    filter.Value.Value.ToString())
            );
        }

        PaginateQuery query = new PaginateQuery(skip, take, sorts.ToList(), fields.ToList());

        // Example: with IsClientFolder true and the collaborator tab selected, false is sent.
        var resultDto = await ViewModel.GetFoldersByContact(IsClientFolder ? !IsSelectedCollabTab : IsSelectedCollabTab,
            query, cancellationToken);
        if (resultDto == null)
        {
            // A null result gives an empty page and leaves the total, page sizes and
            // OnSearchingDatas untouched.
            return new DataGridRemotePageResult<SaasFolderModel>(0, Array.Empty<SaasFolderModel>());
        }
        var result = new DataGridRemotePageResult<SaasFolderModel>(resultDto.TotalItems, resultDto.Datas);
        _totalItem = result.TotalItems;
        _paginationIntValues = DatagridHelper.CalculatePaginationIntArray(_totalItem);
        // Re-renders so the page-size choices and total match the new count.
        StateHasChanged();

        // Clears the searching flag set when a filter value changed.
        OnSearchingDatas = false;
        return result;
    }

    private bool IsLicenceExpired(SaasFolderModel row)
    {
        // Compared against local time: a row expiring earlier than now counts as expired.
        return row.ExpirationDate < DateTime.Now;
    }

    private static string ModelPropertyNameToDtoPropertyName(string modelPropertyName)
    {
        // Grid property names differ from the DTO fields the server query uses; for example
        // FolderName is queried as FolderLabel.
        return modelPropertyName switch
        {
            nameof(SaasFolderModel.CompanyName) => "CompanyName",
            nameof(SaasFolderModel.FolderName) => "FolderLabel",
            nameof(SaasFolderModel.ApplicationName) => "ArticleLabel",
            nameof(SaasFolderModel.LicUse) => "LicUse",
            _ => string.Empty
        };
    }

    private static PaginateCondition ConvertCondition(GridCondition condition)
    {
        // Any grid condition without a counterpart falls back to Contains.
        return condition switch
        {
            GridCondition.DoesNotContain => PaginateCondition.DoesNotContain,
            GridCondition.Equals => PaginateCondition.Equals,
            GridCondition.DoesNotEqual => PaginateCondition.DoesNotEqual,
            GridCondition.Contains => PaginateCondition.Contains,
            GridCondition.IsEmpty => PaginateCondition.IsEmpty,
            GridCondition.IsNotEmpty => PaginateCondition.IsNotEmpty,
            GridCondition.IsGreaterThan => PaginateCondition.IsGreaterThan,
            GridCondition.IsGreaterThanOrEqualTo => PaginateCondition.IsGreaterThanOrEqualTo,
            GridCondition.IsLessThan => PaginateCondition.IsLessThan,
            GridCondition.IsLessThanOrEqualTo => PaginateCondition.IsLessThanOrEqualTo,
            _ => PaginateCondition.Contains
        };
    }

    private async Task OnDataGridValueChanged(DataGridColumn<SaasFolderModel>? filterContext, ChangeEventArgs args)
    {
        await _grid.HandleFilterRuleValueChangedAsync(filterContext, args);
    }

    private async Task OnDataGridValueChangedWithFilterContext(DataGridColumn<SaasFolderModel>? filterContext, ChangeEventArgs args, string propertyName)
    {
        // Set before the grid call so the UI can show a search in progress until RemoteDataAsync
        // clears it.
        OnSearchingDatas = true;
        UpdateFilterContext(args, propertyName);
        await OnDataGridValueChanged(filterContext, args);
    }

    private void UpdateFilterContext(ChangeEventArgs args, string propertyName)
    {
        var argType = args.Value?.GetType();
        object? objChanged;

        // Strings are turned into a typed value by DatagridHelper; other values, null included,
        // are stored as they are.
        if (argType != null && argType == typeof(string))
        {
            objChanged = DatagridHelper.GetValueChangedFromString(argType, args.Value as string);
        }
        else
        {
            objChanged = args.Value;
        }

        _filterContext.SetValue(propertyName, objChanged);
    }

    public void ResetFilter()
    {
        // Clears only the filter context; the grid is not told to reload here.
        _filterContext.Reset();
    }

    /// <summary>
    /// Breadcrumb contract: this page's URL and title depend on Email, and it may appear only below
    /// the SaaS console or the collaborators list.
    /// </summary>
    Task<string> IWithBreadcrumbPage.Url => Task.FromResult(string.Format(PageUrls.MyCollabDetails, Email));

    public Task<string> Title => Task.FromResult($"{Loc["BreadcrumbTitle"]} {Email}");

    public IEnumerable<string> AllowedAncestorUrls => new List<string>
        {
            PageUrls.SaasConsole,
            PageUrls.MyCollabs
        };

    /// <summary>
    /// Runs before the modal's close button. When the modal holds a SaasCollaboratorAssignViewModel
    /// with unsaved changes, it asks for confirmation and returns the user's choice, true for exit
    /// and false for stay; in every other case it returns true.
    /// </summary>
    private async Task<bool> OnBeforeClickInternal(IModalOptions options)
    {
        if (options.Properties.TryGetValue("ViewModel", out var viewModel) &&
            viewModel is SaasCollaboratorAssignViewModel collaboratorValidationViewModel)
        {
            if (collaboratorValidationViewModel.CanSave())
            {
                ModalOptions options1 = new(
                                ModalType.Warning,
                                PersonalInfoLoc["UnsaveTitle"],
                                new ModalCloseButton(true),
                                new ModalButton(PersonalInfoLoc["UnsaveExitButtonText"], true, ModalButton.BoolResult(true), "btn-2 cta-2"),
                                new ModalButton(PersonalInfoLoc["UnsaveStayButtonText"], true, ModalButton.BoolResult(false), "btn-2 cta"));

                return ((await ModalService
                    .ShowModal(_ => builder => builder.AddContent(0, UserInfoLoc["PreferencesCenterUnsavedPopupText"]), options1)) as ModalResult<bool>).TypedState;
            }
        }
        return true;
    }

    [Inject]
    private IStringLocalizer<Components.ConsoleSaas.FolderList.FolderList> LocFolderList { get; set; }

    [Inject]
    private IStringLocalizer<Components.ConsoleSaas.ClientsList.ClientsList> LocClientsList { get; set; }

    [Inject]
    private IStringLocalizer<Components.ConsoleSaas.ExpertAccessibleFolders.ExpertAccessibleFolders> LocExpertAccessibleFolders { get; set; }

    [Inject]
    private IStringLocalizer<Components.ConsoleSaas.ClientFoldersList.ClientFoldersList> LocClientFoldersList { get; set; }
    /// <summary>
    /// Navigates rather than returning a URL. It marks the origin as MyCollabDetails and rebuilds
    /// the breadcrumb from Home. The user's own folder goes to the expert folder page when it is
    /// Prescripteur-managed, and to the general folder page otherwise. Any other folder goes
    /// through the clients list and that client's folder list.
    /// </summary>
    private void GetFolderDetailsUrl(int folderId, string pcfCode, string licUse, string raisonSociale)
    {
        NavigationService.NameOfLastPageUrl = "MyCollabDetails";
        NavigationService.Breadcrumb.Clear();
        NavigationService.Breadcrumb.Add(new BreadcrumbNode(LocHome["DefaultBreadcrumbTitle"], PageUrls.Home));
        if (ViewModel.MyOwnPcfCode.Equals(pcfCode))
        {
            if (licUse.Equals(FolderManagementType.Prescripteur.Value))
            {
                NavigationService.Breadcrumb.Add(new BreadcrumbNode(LocExpertAccessibleFolders["BreadcrumbTitle"], PageUrls.FolderExpertList));
                nav.NavigateTo(string.Format(PageUrls.FolderExpertDetailDossier, folderId), false, false);
            }
            else
            {
                NavigationService.Breadcrumb.Add(new BreadcrumbNode(
                    ViewModel.UserSaasTiersType.IsExpertSaas() ? LocFolderList["MyFoldersExpertBreadcrumbTitle"] :
                    ViewModel.UserSaasTiersType.IsRvdSaas() ? LocFolderList["MyFoldersRvdBreadcrumbTitle"] : LocFolderList["MyFoldersBreadcrumbTitle"], PageUrls.Myfolders));
                nav.NavigateTo(string.Format(PageUrls.FolderDetails, folderId), false, false);
            }
        }
        else
        {
            NavigationService.Breadcrumb.Add(new BreadcrumbNode(LocClientsList["BreadcrumbTitle"], PageUrls.ExpertClientsList));
            NavigationService.Breadcrumb.Add(new BreadcrumbNode($"{LocClientFoldersList["BreadcrumbTitle"]} {raisonSociale}", string.Format(PageUrls.ExpertClientsListDetailClient, pcfCode)));
            // NavigateTo with forceLoad and replace both false keeps client-side routing and adds
            // a history entry.
            nav.NavigateTo(string.Format(PageUrls.ExpertClientsListDetailDossier, pcfCode, folderId), false, false);
        }
    }

    /// <summary>
    /// Declared async void, so callers cannot await it or see its exceptions. It sets the tab first
    /// so that the reload it triggers queries the new tab.
    /// </summary>
    public async void ChangeDatagrid(bool IsCollab)
    {
        IsSelectedCollabTab = IsCollab;
        await _grid.HandleFilterRuleValueChangedAsync(_lastNameColumn, new ChangeEventArgs { Value = null });
    }

    public void OnClickFoldersAssign()
    {
        SetParam(IsSelectedCollabTab);
        nav.NavigateTo(string.Format(PageUrls.MyCollabsAttributionFolders, ViewModel.Email));
    }

    public bool CanRefreshDataGrid()
    {
        // Returns true once after the first render, then only while a row is in association or
        // dissociation; for example, a page whose rows are all settled returns false.
        if (_forceReload)
        {
            _forceReload = false;
            return true;
        }
        return _grid.Data.Any(s => s.IsInAssociationProcess) || _grid.Data.Any(s => s.IsInDissociationProcess);
    }

    private void OnManagedSaasCollaborators()
    {
        // On mobile the navigation menu opens instead of the modal.
        if (MediaQueries.IsMobile)
        {
            _navMenuMobile.OpenMenu();
            return;
        }

        // The close button first runs OnBeforeClickInternal; its result is true only when the
        // assign view model has nothing to save, or when none is present.
        var cancelButton = new ModalButton("close", OnBeforeClickInternal, (options, modal) =>
        {
            if (options.Properties.TryGetValue("ViewModel", out var viewModel) &&
                viewModel is SaasCollaboratorAssignViewModel collaboratorValidationViewModel)
            {
                return Task.FromResult<IModalResult>(new ModalResult<bool> { TypedState = !collaboratorValidationViewModel.CanSave() });
            }
            return Task.FromResult<IModalResult>(new ModalResult<bool> { TypedState = true });
        }, "btn-round s cta-3 material-icons close");
        ModalService.ShowModal(ManagedUserTemplate,
            new ModalOptions(ModalType.Secondary,
                Loc["SaasCollabManagement"],
                cancelButton,
                Array.Empty<IModalButton>())
            { CssClass = MediaQueries.IsMobile ? "" : "reset-overflow" });
    }

    #endregion
}
