/*
 * Shows a software's setup rows in a data grid that pages, sorts and loads them remotely, or on
 * mobile in a list that grows five items at a time. SetParametersAsync copies the parent's
 * licence, sheet id and station count into the view model, and both RemoteDataAsync and
 * UpdateSoftwareSetupMobileList then read rows through that view model. The manage-software modal
 * runs in a fixed order: ManageSoftwareClickAsync opens it, OnValidateManageSoftwareModalAsync
 * checks the form, and SaveManageSoftwareAsync saves, closes it and disables computer edition on
 * success. OnActivation makes the grid reload its remote rows.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.LicensesServices;
using Discovery.Client.Components.Modals;
using Discovery.Client.Extensions;
using Discovery.Client.Helpers;
using Discovery.Client.Shared;
using Discovery.ViewModels.ViewModel;
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.DataGrid;
using Privivan.Blazor.Components.Icon;
using Privivan.Common.Paginate;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;
using System.Linq.Expressions;
using System.Reflection;
using SoftwareSetupModel = Discovery.BusinessLogic.Models.SoftwareSetupModel;

namespace Discovery.Client.Components.SoftwareDetail;

public partial class SoftwareSetup : ViewBase<ISoftwareSetupViewModel, SoftwareSetupModel>
{
    #region Property

    /// <summary>
    /// Grid instance used to read and change the page size and to force a reload; it is null until
    /// the grid exists, so each use is null-conditional.
    /// </summary>
    private DataGrid<SoftwareSetupModel>? _deskGrid;
    /// <summary>
    /// Page-size choices offered to the user; RemoteDataAsync replaces them after every load with
    /// values computed from the total item count.
    /// </summary>
    int[] _paginationIntValues = DatagridHelper.PaginationStartValues;
    /// <summary>
    /// Loading, filtering and paging happen remotely, with a 300 ms filter delay and at most five
    /// page links; the page labels are icon markup rather than text.
    /// </summary>
    private readonly DataGridOptions _options = new()
    {
        IsExtended = true,
        ExtendedRows = true,
        ShowSelectBoxes = false,
        DisableRowSelection = true,
        ShowSearchBar = false,
        HidePagination = false,
        ItemsPerPage = DatagridHelper.PaginationStartValues,
        PreviousPageLabel = "<div class=\"material-icons\">keyboard_arrow_left</div>",
        NextPageLabel = "<div class=\"material-icons\">keyboard_arrow_right</div>",
        ShowHeader = true,
        HidePageEntries = true,
        InlineFilters = false,
        ShowLoader = false,
        RemoteFiltering = true,
        MaxPaginationElement = 5,
        ShowLoaderOnRemoteLoading = true,
        RemoteFilteringMillisecondTimeout = 300
    };

    /// <summary>
    /// This is an arbitrary value.  The purpose of this value is to show or not show the "Show more setup" buttons on mobile screens.
    /// </summary>
    private int _takeSetupNumber = 5;

    /// <summary>
    /// True only while RemoteDataAsync is waiting for the view model.
    /// </summary>
    private bool OnSearchingDatas { get; set; }

    private const string DataGridId = "software-detail-desk-data-grid";

    /// <summary>
    /// Becomes true when the last computer edit was at most one day ago, and after a save that
    /// succeeds.
    /// </summary>
    private bool _onEditComputerDisabled;
    private bool _onEditComputerNumberDisabled;

    #region isLoading

    /// <summary>
    /// Loading until media queries are known, and on mobile until the first chunk of setups has
    /// arrived.
    /// </summary>
    private bool IsLoading => MediaQueries == null
        || MediaQueries.IsMobile && _setupMobileList == null;

    #endregion isLoading

    #region Modal

    private Modal? _manageSoftwareModal;
    private ModalOptions _manageSoftwareModalOptions;

    private ManageSoftwareModal? _manageSoftwareModalContent;
    private string _motif; //please see "ManageSoftwareChoiceEnum".
    #endregion

    #endregion

    #region Inject

    [Inject]
    private IModalService ModalService { get; set; }

    [Inject]
    private IUserService UserService { get; set; }

    [Inject]
    private IStringLocalizer<SoftwareInfo> Loc { get; set; }

    [Inject]
    private IStringLocalizer<ManageSoftwareModal> LocModal { get; set; }

    [Inject]
    private IJSRuntime JSRuntime { get; set; }
    [Inject]

    private IConfiguration Configuration { get; set; }

    #endregion

    #region parameters

    [Parameter]
    public SoftwaresAndServicesModel MySoftwareAndServicesModel { get; set; }

    #endregion parameters

    #region Mobile property

    private string _showMoreSetupHiddenClass;
    private List<SoftwareSetupModel>? _setupMobileList;

    #endregion Mobile

    #region HelpersProperty

    /// <summary>
    /// An empty or missing code gives false, so a null model never compares equal to the user's
    /// code.
    /// </summary>
    private bool IsCustomerManagement => string.IsNullOrEmpty(MySoftwareAndServicesModel?.RvdPcfCode) ? false : UserService.PcfCode == MySoftwareAndServicesModel?.RvdPcfCode;

    #endregion

    #region Initialization

    protected override void OnInitialized()
    {
        base.OnInitialized();

        _manageSoftwareModalOptions = new ModalOptions(ModalType.Close, LocModal["ManageSoftwareModalTitle"]);
        // DateTime.Now.Date is midnight today, so an edit made yesterday gives exactly 1 day and
        // disables editing, an edit earlier today gives a negative value and also disables it, and
        // an edit two days ago gives 2 and leaves it enabled.
        _onEditComputerDisabled = MySoftwareAndServicesModel.LastComputerEditionDate is not null && (DateTime.Now.Date - MySoftwareAndServicesModel.LastComputerEditionDate.Value).TotalDays <= 1;

        if(ViewModel != null)
        {
            // The grid is usually not built yet at this point, so the first page-size option is
            // used.
            ViewModel.ItemsPerPage = _deskGrid?.ItemsPerPage ?? _options.ItemsPerPage.First();
        }
    }

    /// <summary>
    /// Runs each time the parent passes parameters, so the view model is refreshed from the current
    /// model every time.
    /// </summary>
    public override async Task SetParametersAsync(ParameterView parameters)
    {
        await base.SetParametersAsync(parameters);

        if (ViewModel != null)
        {
            ViewModel.License = MySoftwareAndServicesModel.License;

            // A last-available id of 0 means none is available, so the last installed id is used
            // instead.
            ViewModel.FicheTechniqueMaitreId = MySoftwareAndServicesModel.SoftwareDownload.LastAvailableFicheTechniqueMaitreId == 0
            ? MySoftwareAndServicesModel.SoftwareDownload.LastInstalledFicheTechniqueMaitreId
            : MySoftwareAndServicesModel.SoftwareDownload.LastAvailableFicheTechniqueMaitreId;

            ViewModel.StationCount = MySoftwareAndServicesModel.StationCount;
            // The mobile list is loaded here only once; later chunks come from MoreSoftwareSetup.
            if (MediaQueries.IsMobile && _setupMobileList == null)
            {
                await UpdateSoftwareSetupMobileList();
            }

            StateHasChanged();
        }
    }

    #endregion Initialization

    /// <summary>
    /// WARNING: The service is not filtered (remote value).  If we wish to filter this service, we need to give it the parameter "IReadOnlyDictionary<string, DataGridRemoteFilter> filter".
    /// The datagrid already searches in the filtered table, and since we have remote pagination, we choose not to filter values on the client side.
    /// </summary>
    /// <param name="skip">Value to start with for pagination (ToSkip).</param>
    /// <param name="take">Value to end for pagination (Take).</param>
    /// <param name="sortedColumn">Name of the column to be sorted.</param>
    /// <param name="sortDirection">Type of sorting (Ascending or Descending).</param>
    private async Task<DataGridRemotePageResult<SoftwareSetupModel>> RemoteDataAsync(int skip, int take, IReadOnlyDictionary<string, DataGridRemoteFilter> filter, string sortedColumn, SortDirection? sortDirection
        , CancellationToken cancellationToken)
    #region sorting

    {
        OnSearchingDatas = true;

        // Rows are sorted by computer index when the grid sends no sort column.
        if (string.IsNullOrWhiteSpace(sortedColumn))
        {
            sortedColumn = "ComputerIndex";
        }

        #endregion sorting

        // GetFields yields an empty list, so no field filter reaches the view model and only
        // paging and sorting are applied.
        var data = await ViewModel?.GetSoftwareSetupAsync(skip, take, sortedColumn, sortDirection, GetFields(filter), cancellationToken);

        // Recomputed from the total so the page-size choices fit the number of rows found.
        _paginationIntValues = DatagridHelper.CalculatePaginationIntArray(data!.TotalItems);

        StateHasChanged();

        OnSearchingDatas = false;
        return new DataGridRemotePageResult<SoftwareSetupModel>(data!.TotalItems, data.Datas!);
    }

    private List<Field> GetFields(IReadOnlyDictionary<string, DataGridRemoteFilter> filter)
    {
        return new List<Field>();
    }

    #region buttons

    /// <summary>
    /// The scroll runs only when the JavaScript runtime can be called in process; otherwise the
    /// cast yields null and nothing happens.
    /// </summary>
    private void ScrollToPaginationButtons()
    {
        (JSRuntime as IJSInProcessRuntime)?.InvokeVoid("scrollToYByQuerySelector", ".pagination", null, null, null, "instant");
    }

    /// <summary>
    /// Keeps the view model's page size and the grid's in step, so remote loads request the page
    /// size the user picked.
    /// </summary>
    private void ItemsPerPageChanged(int itemCount)
    {
        if (ViewModel is not null)
        {
            ViewModel.ItemsPerPage = itemCount;
        }

        _deskGrid?.ItemsPerPageChanged(itemCount);
    }

    #endregion

    #region Modal edition

    /// <summary>
    /// The choice is stored before showing the modal so its content reflects the button that was
    /// clicked, and Reset then clears any earlier input.
    /// </summary>
    private async Task ManageSoftwareClickAsync(string motif)
    {
        _motif = motif;

        await _manageSoftwareModal.Show(null);

        _manageSoftwareModalContent.Reset();
    }

    /// <summary>
    /// The modal closes whatever the save returns; the success message and disabled edit button
    /// follow only when the result converts to true.
    /// </summary>
    private async Task<IModalResult> SaveManageSoftwareAsync()
    {
        var result = await _manageSoftwareModalContent?.SaveManageSoftwareAsync();

        await _manageSoftwareModal.Close(new ModalResult<bool> { TypedState = true });

        if ((bool)(result as ModalBoolResult))
        {
            _onEditComputerDisabled = true;

            await ModalService.ShowSuccessModal(LocModal["ManageSoftwareValidatedTitle"], LocModal["ManageSoftwareValidatedText"]);
        }
        StateHasChanged();

        return result;
    }

    /// <summary>
    /// Validation is delegated to the form inside the modal content.
    /// </summary>
    private async Task<bool> OnValidateManageSoftwareModalAsync(IModalOptions options)
    {
        return await _manageSoftwareModalContent.ValidateFormAsync();
    }

    #endregion

    /// <summary>
    /// Calls the grid's non-public UpdateRemoteValues through reflection with a new token that is
    /// never cancelled, making the grid fetch its remote rows again.
    /// </summary>
    private Task OnActivation(int licence)
    {
        // Add a cancellation token stub to the UpdateRemoteValues method.
        var cancellationTokenSource = new CancellationTokenSource();

        // Force update datagrid.
        typeof(DataGrid<SoftwareSetupModel>).GetMethod("UpdateRemoteValues", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_deskGrid, new object[] { cancellationTokenSource.Token });

        return Task.CompletedTask;
    }

    #region Mobile and return button

    /// <summary>
    /// With 5 of 12 setups loaded, the call requests 5 items starting at index 5; the "show more"
    /// class becomes "hidden" once the loaded count is no longer below the total.
    /// </summary>
    private async Task UpdateSoftwareSetupMobileList()
    {
        if (ViewModel?.Count() == 0 || ViewModel?.Count() < ViewModel?.TotalItems)
        {
            _setupMobileList = await ViewModel.GetSoftwareSetupAsync(ViewModel.Count(), _takeSetupNumber);
        }
        _showMoreSetupHiddenClass = ViewModel?.Count() < ViewModel?.TotalItems ? string.Empty : "hidden";
    }

    /// <summary>
    /// Re-renders after the next chunk arrives, since the list changes outside the normal render
    /// cycle.
    /// </summary>
    private async void MoreSoftwareSetup()
    {
        await UpdateSoftwareSetupMobileList();

        StateHasChanged();
    }

    #endregion Mobile

    /// <summary>
    /// Date formats used to filter the activation date column.
    /// </summary>
    private static readonly string[] DateFormats = { "d" };
}
