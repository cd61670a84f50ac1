/*
 * Lists the signed-in user's customers, as a server-paged data grid on desktop and as an
 * appendable "show more" list on mobile. Both paths fetch through
 * CustomerManagementService.GetAsync with a field list built by GetFields. That list starts from
 * _quickFilterFields, which the quick-access cards and the filter block both rewrite before
 * calling ApplyFilterAsync to re-query. OnInitialized prepares modal options and layout ViewBag
 * values, OnInitializedAsync then loads auth state, card counts, breadcrumb and the first mobile
 * page, and OnAfterRender hands the rendered grid to the filter context. Rows selected in the grid
 * feed the group actions: CSV export, detaching and blocking software downloads.
 */
using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components;
using Discovery.Client.Components.CustomerManagement;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.QuickAccessCard;
using Discovery.Client.Extensions;
using Discovery.Client.Helpers;
using Privivan.Authentification.Dtos;
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.Icon;
using Privivan.Common.Paginate;
using Condition = Privivan.Common.Paginate.Condition;
using Discovery.Client.Components.Filter;
using Discovery.Client.Shared;
using Discovery.BusinessLogic.Models.CustomerManagement;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;
using System.Text;

namespace Discovery.Client.Pages;

[Authorize]
[Authorize(Policy = "CustomerManagementPolicy")]
public partial class CustomerManagement : IWithBreadcrumbPage, IDisposable
{
    [Inject] private IStringLocalizer<CustomerManagement> Loc { get; set; } = default!;
    [Inject] private IMediaQueriesService MediaQueriesService { get; set; } = default!;
    [Inject] private IConfiguration Configuration { get; set; } = default!;
    [Inject] private IUserService UserService { get; set; } = default!;
    [Inject] private IAuthenticationService AuthenticationService { get; set; } = default!;
    [Inject] private ICustomerManagementService CustomerManagementService { get; set; } = default!;
    /// <summary>
    /// Filled in OnShowDetail just before navigating to the detail URL, carrying the clicked
    /// customer's identity and download-link data across the navigation.
    /// </summary>
    [Inject] private ICustomerManagementDetailPageCache CustomerManagementDetailPageCache { get; set; } = default!;
    [Inject] private ITerminateContractService TerminateContractService { get; set; } = default!;
    [Inject] private IModalService ModalService { get; set; } = default!;
    [Inject] private NavigationManager NavigationManager { get; set; } = default!;
    [Inject] private IJSRuntime JSRuntime { get; set; } = default!;
    [Inject] public INavigationService NavigationService { get; set; } = default!;

    /// <summary>
    /// Awaited once in OnInitializedAsync and stored in _authenticationState.
    /// </summary>
    [CascadingParameter] private Task<AuthenticationState> AuthenticationStateTask { get; set; } = default!;

    private const string DataGridId = "customer-management-data-grid";

    /// <summary>
    /// Kept current by MediaQueriesService_MediaQueriesChanged; IsDesktop and IsMobile choose
    /// between the grid path and the mobile list path in filtering, title and filter block
    /// handling.
    /// </summary>
    private MediaQueries MediaQueries = default!;
    private AuthenticationState? _authenticationState;
    private CustomerManagementModel? _model;
    /// <summary>
    /// Its DataGrid is only assigned after the first render, so calls that reset or read the grid
    /// through it need the page to have rendered once.
    /// </summary>
    private FilterContext<CustomerManagementModel> _filterContext;
    private DataGrid<CustomerManagementModel> _grid = default!;
    private DataGridOptions _dataGridOptions;
    private int[] _paginationIntValues;
    private int _totalDataGridItemCount;
    /// <summary>
    /// The value -1 is handled as "not known yet": the header shows 0 for it and the first grid
    /// page's total replaces it.
    /// </summary>
    private int _activeCustomerCount;
    private bool _anySelectedItems;
    private bool _isFiltersBlockVisible;
    private Dictionary<string, string> _contractStateDictionary = new();
    /// <summary>
    /// Shared extra conditions sent with every query; null or empty adds no restriction. GetFields
    /// copies it before appending column filters, so grid filters never accumulate in it.
    /// </summary>
    private List<Field>? _quickFilterFields;
    private CustomerManagementQuickAccessCardModel? _quickAccessCardModel;
    private QuickAccessGroup _quickFilters = default!;
    private QuickAccessCard? _customerToUpdate;
    private QuickAccessCard? _customerWithoutServices;
    private QuickAccessCard? _endOfService;
    private QuickAccessCard? _endOfTaciteService;
    private QuickAccessCard? _customerAlert;
    private CustomerManagementFilters _customFilters = default!;
    private NavMenuMobile _mobileFilterBlock = default!;
    private bool _mobileFilterBlockApplied;
    private List<CustomerManagementModel>? MobileModels;
    /// <summary>
    /// Mobile paging cursor: it grows by _mobilePaginationTake after each fetch and is set back to
    /// 0 whenever filters change.
    /// </summary>
    private int _mobilePaginationSkip;
    private int _mobilePaginationTake;
    /// <summary>
    /// Null until the first mobile fetch, which lets CanShowMoreMobileItem return true for that
    /// first call.
    /// </summary>
    private int? _mobileTotalItem;
    private Modal _softwareDownloadProhibitionModal = default!;
    private ModalOptions _softwareDownloadProhibitionModalOptions = default!;
    /// <summary>
    /// Company names of the currently selected rows, replaced on each selection change.
    /// </summary>
    private List<string> _blockupdateClients = new();
    private Modal _detachCustomerModal = default!;
    private ModalOptions _detachCustomerModalOptions = default!;
    private CustomerDetachmentModalContent _detachCustomerModalContent = default!;
    private Dictionary<(string CustomerName, string LicenseNumber), List<int>> _detachCustomerCompanyNamesAndLicenses;
    private Modal _terminateContractModal = default!;
    private ModalOptions _terminateContractModalOptions = default!;
    private CustomerManagementTerminateContractModalContent _customerManagementTerminateContractModalContent = default!;
    private List<CompanySoftwareLicenseModel> _terminateContractPreSelection;

    /// <summary>
    /// True while _model is null; drives LoadedClass, which adds the "loaded" CSS class only once
    /// it is set.
    /// </summary>
    private bool IsLoading => _model == null;
    private string LoadedClass => IsLoading ? string.Empty : "loaded";
    private string MobileLoadedClass => MobileModels != null ? "loaded" : string.Empty;
    private MarkupString HeaderTitle
    {
        get
        {
            var titleAsHtml = new StringBuilder();
            titleAsHtml.Append($"<div>{Loc["MyClient"]}</div>");
            // The -1 marker is rendered as 0 so the header never shows a negative count.
            titleAsHtml.Append($"<div class=\"small-txt\">({(_activeCustomerCount == -1 ? 0 : _activeCustomerCount)})</div>");

            return new MarkupString(titleAsHtml.ToString());
        }
    }
    private string ExportAllButtonText => string.Format(Loc["ExportAll"], _activeCustomerCount);
    private bool FilterDisabled => _filterContext.CanReset() == false;
    private string CancelFilterClass =>   FilterDisabled ? "cancel-filter" : "cancel-filter cancel-filter-cursor";
    /// <summary>
    /// Reads _grid.SelectedRows only when a selection exists, so the label shows 0 before any row
    /// is picked.
    /// </summary>
    private string ActionButtonText => $"{Loc["ActionHeader"]} ({(_anySelectedItems ? _grid.SelectedRows.Count : 0)}) ";
    private string ActionDisabledState => !_anySelectedItems ? "no-childs-pointer-events" : string.Empty;
    private bool DisableGroupAction => !_anySelectedItems;
    /// <summary>
    /// On desktop the Close icon appears only when the custom filters hold any entries, otherwise
    /// the enum's default value is returned; on mobile it is always Close.
    /// </summary>
    private Icons? FiltersBlockIcon => MediaQueries.IsDesktop ?  (_customFilters?.Any() == true) ? Icons.Close: default : Icons.Close; 
    private bool IsAdmin => UserService.AuthentifiedUser.IsAdmin;
    private bool IsSales => UserService.AuthentifiedUser.IsSales;
    private bool IsTechnicalSales => UserService.AuthentifiedUser.IsTechnicalSales;
    private bool IsTechnical => UserService.AuthentifiedUser.IsTechnical;
    /// <summary>
    /// Retailer means the user's tier is a reseller or integrator, as tested by the extension
    /// method.
    /// </summary>
    private bool IsRetailer => UserService.TierType.IsRevendeurOrIsIntegrateur();
    private bool IsExpert => UserService.TierType.IsExpert();

    /// <summary>
    /// Subscribes before reading the current media queries so later changes are not missed; Dispose
    /// removes the same handler.
    /// </summary>
    protected override void OnInitialized()
    {
        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
        MediaQueries = MediaQueriesService.GetMediaQueries();

        // Builds the label dictionary for the contract-state filter from the ContractState enum.
        _contractStateDictionary = FilterHelper.EnumToFilterDictionary<ContractState>(this);

        _blockupdateClients = new List<string>();

        _softwareDownloadProhibitionModalOptions = new ModalOptions(ModalType.ValidateCancel, Loc["SoftwareDownloadProhibitionModalTitle"])
        {
            CssClass = "customer-management-modal-width with-list with-collapsible-detail",
        };

        _detachCustomerModalOptions = new ModalOptions(ModalType.ValidateCancel, Loc["DetachCustomerModalTitle"])
        {
            CssClass = "customer-management-modal-width with-list with-collapsible-detail",
        };

        _terminateContractModalOptions = new ModalOptions(ModalType.Validate, Loc["ManageLicenseModalTitle"])
        {
            CssClass = "modal-min-width"
        };

        // The layout ViewBag is cleared first so values left by a previous page do not leak in,
        // and Refresh pushes the new values to the layout.
        ViewBag.Clear();
        ViewBag.Set("HideBreadcrumb", true);
        ViewBag.Set("TitleClass", "title-dark");
        // The content class is chosen from the device type at init time only; the media-query
        // handler does not update it.
        if (MediaQueries.IsDesktop)
            ViewBag.Set("ContentAdditionalClass", "without-bg");
        else
            ViewBag.Set("ContentAdditionalClass", "without-bg full-page-content");

        ViewBag.Refresh();
    }

    /// <summary>
    /// Order matters: SetTitle needs MediaQueries from OnInitialized, and ShowMoreCustomer loads
    /// only on mobile because the desktop grid pulls its own data through RemoteDataAsync.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {       
        _authenticationState = await AuthenticationStateTask;
        SetTitle();
        await GetQuickAccessCardValues();
        await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
        await ShowMoreCustomer();
    }

    /// <summary>
    /// The grid reference exists only after it has rendered, so it is handed to the filter context
    /// once, on the first render.
    /// </summary>
    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
            _filterContext.DataGrid = _grid;
    }

    private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
    {
        MediaQueries = mediaQueries;
        StateHasChanged();
    }

    public void Dispose()
    {
        MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
    }

    /// <summary>
    /// The header title with the customer count is published only on desktop; it is re-published
    /// from RemoteDataAsync once the count becomes known.
    /// </summary>
    private void SetTitle()
    {
        if (MediaQueries.IsDesktop)
        {
            ViewBag.Set("Title", HeaderTitle);
            ViewBag.Refresh();
            StateHasChanged();
        }
    }

    private string GetContractStateLabel(ContractState state) => StringHelper.TranslateEnum(this, state);

    /// <summary>
    /// Maps each state to a badge CSS class; any state other than None, Active or Expired gets no
    /// class.
    /// </summary>
    private static string GetContractStateColor(ContractState state) => state switch
    {
        ContractState.None => "tocome",
        ContractState.Active => "paid",
        ContractState.Expired => "unpaid",
        _ => string.Empty
    };

    private void ItemsPerPageChanged(int itemCount)
    {
        _grid?.ItemsPerPageChanged(itemCount);
    }

    /// <summary>
    /// The cast works only where the runtime implements IJSInProcessRuntime, as in Blazor
    /// WebAssembly; otherwise it throws InvalidCastException.
    /// </summary>
    private void ScrollToPaginationButtons() => ((IJSInProcessRuntime)JSRuntime).InvokeVoid("scrollToYByQuerySelector", ".pagination", null, null, null, "instant");

    /// <summary>
    /// The selection flag and company names are recomputed from scratch on every change, and the
    /// re-render updates the action button count.
    /// </summary>
    private void OnSelectionChange(IEnumerable<CustomerManagementModel> selectedItems)
    {
        _anySelectedItems = selectedItems.Any();
        _blockupdateClients = selectedItems.Select(x => x.CompanyName).ToList();
        StateHasChanged();
    }

    #region Datagrid

    public async Task<bool> ResetFilterAsync()
    {
        return await _filterContext.ResetDataGridAsync();
    }

    /// <summary>
    /// On desktop, when the reset reports false, the grid is told to refilter so the new
    /// _quickFilterFields reach RemoteDataAsync. On mobile, the list restarts at offset 0 and is
    /// replaced rather than appended.
    /// </summary>
    private async Task ApplyFilterAsync()
    {
        if (MediaQueries.IsDesktop)
        {
            if (!await ResetFilterAsync())
            {
                await _grid.UpdateFilterAsync();
            }
        }
        else
        {
            _mobilePaginationSkip = 0;
            await MobileUpdateItem(true);
        }
    }

    private async Task OnDataGridValueChangedWithFilterContext(DataGridColumn<CustomerManagementModel> filterContext, ChangeEventArgs value, string propertyName)
    {
        UpdateFilterContext(value, propertyName);
        await OnDataGridValueChanged(filterContext, value);
    }

    /// <summary>
    /// String values go through DatagridHelper for conversion; any other type is stored as is, and
    /// a null value falls to the default branch and stores null.
    /// </summary>
    private void UpdateFilterContext(ChangeEventArgs value, string propertyName)
    {
        var eventValueType = value.Value?.GetType();

        object? valueValue = eventValueType switch
        {
            Type t when t == typeof(string) => DatagridHelper.GetValueChangedFromString(t, value.Value as string),
            _ => value.Value
        };

        _filterContext.SetValue(propertyName, valueValue);
    }

    private async Task OnDataGridValueChanged(DataGridColumn<CustomerManagementModel> filterContext, ChangeEventArgs value)
    {
        await Utilities.HandleFilterRuleValueChangedAsync(_grid, filterContext, value);
    }

    /// <summary>
    /// Called by the grid for each page; skip and take come from the grid's pager.
    /// </summary>
    private async Task<DataGridRemotePageResult<CustomerManagementModel>> RemoteDataAsync(int skip,
       int take,
       IReadOnlyDictionary<string, DataGridRemoteFilter>? filter,
       string sortedColumn,
       SortDirection? sortDirection,
       CancellationToken cancellationToken)
    {
        // With no sort column, results are ordered by company name; a null or ascending direction
        // both map to ascending.
        if (string.IsNullOrWhiteSpace(sortedColumn))
        {
            sortedColumn = nameof(CustomerManagementModel.CompanyName);
        }

        var resultPage = await CustomerManagementService.GetAsync(skip, take,
            new SortParameter(sortedColumn, sortDirection == SortDirection.Descending ? System.ComponentModel.ListSortDirection.Descending : System.ComponentModel.ListSortDirection.Ascending),
            GetFields(filter),
            cancellationToken);

        // Pagination choices and the total are refreshed from every page result, and
        // StateHasChanged makes the pager re-render with them.
        _paginationIntValues = DatagridHelper.CalculatePaginationIntArray(resultPage.TotalItems);
        _totalDataGridItemCount = resultPage.TotalItems;
        StateHasChanged();

        if (_activeCustomerCount == -1)
        {
            _activeCustomerCount = resultPage.TotalItems;
            SetTitle();
        }

        return new DataGridRemotePageResult<CustomerManagementModel>(resultPage.TotalItems, resultPage.Datas);
    }

    /// <summary>
    /// With a null filter (the mobile path), the live _quickFilterFields list itself is returned,
    /// not a copy.
    /// </summary>
    private List<Field> GetFields(IReadOnlyDictionary<string, DataGridRemoteFilter>? filter)
    {
        if (filter is null)
        {
            return _quickFilterFields ?? new List<Field>();
        }

        List<Field> fields = new List<Field>(_quickFilterFields ?? new List<Field>());

        foreach (var item in filter)
        {
            // Casts between the two Condition enums, which relies on their underlying values
            // matching.
            Condition condition = (Condition)item.Value.Condition;


            // The grid filters on the string column, but the query targets the integer property,
            // so the value is converted with Convert.ToInt32, which throws on non-numeric text.
            if (item.Key == nameof(CustomerManagementModel.LicenceNumberAsString))
            {
                fields.Add(new(nameof(CustomerManagementModel.LicenceNumber), condition, Convert.ToInt32(item.Value.Value)));
            }
            //crée les Field en fonction des valeurs de ContractState
            else if (item.Key == nameof(CustomerManagementModel.ContractStateAsString))
            {
                // Empty or unparsable values add no condition. Enum.TryParse also accepts numeric
                // strings, so "1" parses as well as a name.
                if (!string.IsNullOrEmpty(item.Value.Value as string)
                    && Enum.TryParse<ContractState>(item.Value.Value as string, out ContractState state))
                {
                    // Each state becomes conditions on real columns. For example, Active adds
                    // HasService == "True" and NextScheduleUtc > now, while Expired, or any other
                    // non-None state, adds HasService == "True" and NextScheduleUtc < now.
                    switch (state)
                    {
                        case ContractState.None:
                            fields.Add(new Field(nameof(CustomerManagementModel.HasService), Condition.Eq, false.ToString()));
                            break;
                        case ContractState.Active:
                            fields.Add(new Field(nameof(CustomerManagementModel.HasService), Condition.Eq, true.ToString()));
                            fields.Add(new Field(nameof(CustomerManagementModel.NextScheduleUtc), Condition.Sup, DateTime.UtcNow));
                            break;
                        default:
                            fields.Add(new Field(nameof(CustomerManagementModel.HasService), Condition.Eq, true.ToString()));
                            fields.Add(new Field(nameof(CustomerManagementModel.NextScheduleUtc), Condition.Inf, DateTime.UtcNow));
                            break;
                    }
                }

            }
            else
            {
                // Other columns pass through by name, with the value's ToString, which requires a
                // non-null value.
                fields.Add(new(item.Key, condition, item.Value.Value.ToString()));
            }
        }
        return fields;
    }
    #endregion

    /// <summary>
    /// The company name is looked up in the grid's loaded rows by PcfCode and is null if absent.
    /// IsWithoutLicence is true when any detail row has no software.
    /// </summary>
    private void OnShowDetail(CustomerManagementModel model)
    {
        CustomerManagementDetailPageCache.PcfCode = model.PcfCode;
        CustomerManagementDetailPageCache.CompanyName = _grid.Data.FirstOrDefault(x=>x.PcfCode==model.PcfCode)?.CompanyName;
        CustomerManagementDetailPageCache.IsWithoutLicence = model.Detail.Any(x => string.IsNullOrEmpty(x.Software));

        CustomerManagementDetailPageCache.SendDownloadLinkData = model.SendDownloadLinkData;
        CustomerManagementDetailPageCache.SendDownloadLinkData.RetailerCompanyName = UserService.CompanyName;
        // Uses the first tier contact matching the logged-in contact id; the phone is null when
        // none matches.
        CustomerManagementDetailPageCache.SendDownloadLinkData.RetailerPhoneNumber = UserService.Tier.Contacts.FirstOrDefault(c => c.ContactId == AuthenticationService.ContactId)?.ProfessionalPhoneNumber;
        NavigationManager.NavigateTo(String.Format(PageUrls.CustomerManagementDetailSoftwares, model.PcfCode));
    }

    /// <summary>
    /// A null result from the service is the failure signal and shows the error modal. The file
    /// name embeds the local date in the short "d" pattern, and the bytes are handed to the JS
    /// download helper as CSV.
    /// </summary>
    private async Task ExportCustomersAsync(List<string>? pcfCodes = null)
    {
        byte[]? data = await CustomerManagementService.ExportCustomersAsync(pcfCodes);
        if (data == null)
        {
            await ModalService.ShowErrorModal(Loc["ExportErrorTitle"], Loc["ExportErrorMessage"]);
            return;
        }
        string fileName = string.Format(Loc["ExportFileName"], DateTime.Now.ToString("d"));
        ((IJSInProcessRuntime)JSRuntime).InvokeVoid("downloadFileFast", fileName, "text/csv", data);
    }

    /// <summary>
    /// Major and minor are joined and compared to "0.0"; for example 3.2 gives the localized
    /// "Version" label followed by 3.2, while 0.0 gives "-".
    /// </summary>
    private string GetDeskOnlyVersion(CustomerManagementDetailModel detail)
        => $"{detail.MajorVersion}.{detail.MinorVersion}" != "0.0"
            ? $"{Loc["Version"]} {detail.MajorVersion}.{detail.MinorVersion}"
            : "-";

    private string GetSoftwareName(string? software)
        => string.IsNullOrEmpty(software)
            ? Loc["NoLicence"]
            : software;

    #region Quick access card
    /// <summary>
    /// These are all null until GetQuickAccessCardValues has loaded the card model; the
    /// end-of-service counts are the sizes of the code lists.
    /// </summary>
    private int? CustomerToUpdate => _quickAccessCardModel?.CustomerToUpdate;
    private int? CustomerWithoutServices => _quickAccessCardModel?.CustomerWithoutServices;
    private int? EndOfServiceCount => _quickAccessCardModel?.EndOfServicePcfCodes.Count;
    private int? EndOfTaciteServiceCount => _quickAccessCardModel?.EndOfTaciteServicePcfCodes.Count;
    private int? CustomerAlert => _quickAccessCardModel?.CustomerAlert;

    private async Task GetQuickAccessCardValues()
    {
        _quickAccessCardModel = await CustomerManagementService.GetQuickAccessCardAsync();
    }

    /// <summary>
    /// Card and custom filters are mutually exclusive here: the custom filter UI is cleared, then
    /// the card's fields replace _quickFilterFields, or an empty list is used when the card was
    /// deselected.
    /// </summary>
    private async Task OnQuickAccessDatagrid(QuickAccessCard quickAccessCard)
    {
        _customFilters.Clear();

        if (quickAccessCard.IsSelected)
        {
            _quickFilterFields = GetQuickAccessFilters(quickAccessCard.Name, _quickAccessCardModel);
        }
        else
        {
            _quickFilterFields = new List<Field>();
        }

        _mobileFilterBlockApplied = false;

        await ApplyFilterAsync();
    }

    /// <summary>
    /// Produces one PcfCode equality per code joined with Or, so codes A and B give PcfCode = A OR
    /// PcfCode = B. An empty code list yields no fields and therefore no restriction.
    /// </summary>
    private static List<Field> GetQuickAccessFilters(string quickAccessCardName, CustomerManagementQuickAccessCardModel? model)
    {
        List<Field> list = new List<Field>();
        IEnumerable<string> filterPcfCodes = GetFilterPcfCodes(quickAccessCardName, model);

        list.AddRange(filterPcfCodes.Select(pcfCode => new Field(
            nameof(CustomerManagementModel.PcfCode),
            Condition.Eq,
            pcfCode,
            Operator.Or)));

        return list;
    }

    /// <summary>
    /// Matches on the card's name. The without-services card is named after the count property but
    /// returns the code list.
    /// </summary>
    private static IEnumerable<string> GetFilterPcfCodes(string quickAccessCardName, CustomerManagementQuickAccessCardModel? model) => quickAccessCardName switch
    {
        nameof(CustomerManagementQuickAccessCardModel.CustomerToUpdatePcfCodes) => model?.CustomerToUpdatePcfCodes ?? Enumerable.Empty<string>(),
        nameof(CustomerManagementQuickAccessCardModel.EndOfServicePcfCodes) => model?.EndOfServicePcfCodes ?? Enumerable.Empty<string>(),
        nameof(CustomerManagementQuickAccessCardModel.EndOfTaciteServicePcfCodes) => model?.EndOfTaciteServicePcfCodes ?? Enumerable.Empty<string>(),
        nameof(CustomerManagementQuickAccessCardModel.CustomerWithoutServices) => model?.CustomerWithoutServicesPcfCodes ?? Enumerable.Empty<string>(),
        _ => Enumerable.Empty<string>()
    };
    #endregion

    #region Filters block
    private string FiltersBlockVisibilityClass => _isFiltersBlockVisible ? string.Empty : "filters-block-display-none";

    /// <summary>
    /// Desktop toggles the inline block; mobile opens the slide-in menu instead.
    /// </summary>
    private void OnShowFiltersBlock()
    {
        if (MediaQueries.IsDesktop)
        {
            _isFiltersBlockVisible = !_isFiltersBlockVisible;
        }
        else
        {
            _mobileFilterBlock.OpenMenu();
        }
    }

    /// <summary>
    /// Incoming keys replace any existing fields with the same property name, whether flagged true
    /// or false, and only true-flagged keys are then added. For example, {Name: true, City: false}
    /// removes prior Name and City fields and adds Name.
    /// </summary>
    public async Task ApplyFiltersBlock(Dictionary<Field, bool> addedFields)
    {
        //reset qa
        if (_quickFilters.ActiveCard != null)
        {
            _quickFilters.Reset();
            _quickFilterFields.Clear();
        }

        RemoveFilterDuplicate(addedFields.Keys);

        if (_quickFilterFields == null)
            _quickFilterFields = new List<Field>();
        _quickFilterFields.AddRange(addedFields.Where(w => w.Value).Select(s => s.Key));
        await ApplyFilterAsync();
    }

    /// <summary>
    /// The applied flag is set before the menu closes and before the query runs.
    /// </summary>
    private async Task MobileApplyFilterBlock(Dictionary<Field, bool> addedFields)
    {
        _mobileFilterBlockApplied = true;
        await _mobileFilterBlock.CloseMenu();
        await ApplyFiltersBlock(addedFields);
    }

    /// <summary>
    /// Removes the reset fields by property name and re-queries, leaving quick-access selections
    /// untouched.
    /// </summary>
    public async Task ResetFiltersBLock(List<Field> resetedFields)
    {
        _mobileFilterBlockApplied = false;
        RemoveFilterDuplicate(resetedFields);

        if (MediaQueries.IsDesktop)
        {
            await _grid.UpdateFilterAsync();
        }
        else
        {
            _mobilePaginationSkip = 0;
            await MobileUpdateItem(true);
        }
    }

    private async Task MobileResetFilterBlock(List<Field> resetedFields)
    {
        await _mobileFilterBlock.CloseMenu();
        await ResetFiltersBLock(resetedFields);
    }

    /// <summary>
    /// Resets every known filter field in the query first, then clears the filter UI.
    /// </summary>
    private async Task OuterMobileResetFilterBlock()
    {
        await MobileResetFilterBlock(CustomerManagementFilters.AllFields);
        _customFilters.ResetFields();
    }

    /// <summary>
    /// Removal is by property name only, so every condition on that property goes, whatever its
    /// operator or value.
    /// </summary>
    private void RemoveFilterDuplicate(IEnumerable<Field> resetedFields)
    {
        var fieldNames = resetedFields.Select(s => s.PropertyName).ToArray();
        _quickFilterFields?.RemoveAll(r => fieldNames.Contains(r.PropertyName));
    }
    #endregion

    #region Mobile
    /// <summary>
    /// Desktop ignores this call; on mobile it stops once the cursor has reached the known total.
    /// </summary>
    private async Task ShowMoreCustomer()
    {
        if (MediaQueries.IsMobile)
        {
            if (!CanShowMoreMobileItem()) return;
            await MobileUpdateItem(false);
        }
    }

    /// <summary>
    /// Always sorts by company name ascending and uses only _quickFilterFields. With take 20 and 45
    /// items, successive calls fetch offsets 0, 20 and 40, after which 60 is not below 45 and
    /// CanShowMoreMobileItem stops further loads.
    /// </summary>
    private async Task MobileUpdateItem(bool overrideData)
    {
        var resultPage = await CustomerManagementService.GetAsync(_mobilePaginationSkip, _mobilePaginationTake, new SortParameter(nameof(CustomerManagementModel.CompanyName), System.ComponentModel.ListSortDirection.Ascending), GetFields(null), CancellationToken.None);

        if (overrideData)
        {
            MobileModels = new List<CustomerManagementModel>();
        }
        else if (MobileModels is null)
        {
            MobileModels = new List<CustomerManagementModel>();
        }

        MobileModels.AddRange(resultPage.Datas);
        _mobileTotalItem = resultPage.TotalItems;
        _mobilePaginationSkip += _mobilePaginationTake;

        StateHasChanged();
    }

    private bool CanShowMoreMobileItem()
    {
        return _mobileTotalItem == null || _mobilePaginationSkip < _mobileTotalItem;
    }
    #endregion

    #region Group action
    /// <summary>
    /// Yields actions in a fixed order. Export needs admin, Unlink needs admin, technical sales or
    /// sales, and BlockUpdate needs admin, technical sales or technical plus a retailer tier.
    /// </summary>
    private IEnumerable<CustomerManagementActionType> GetActions()
    {
        var canExportCustomerAsCsv = IsAdmin;
        var canDetachedCustomer = IsAdmin || IsTechnicalSales || IsSales;
        var canBlockCustomerSoftwareUpdate = (IsAdmin || IsTechnicalSales || IsTechnical) && IsRetailer;
        var canTerminateCustomerContract = false;

        if (canExportCustomerAsCsv)
            yield return CustomerManagementActionType.Export;

        if (canDetachedCustomer)
            yield return CustomerManagementActionType.Unlink;

        if(canTerminateCustomerContract)
            yield return CustomerManagementActionType.TerminateContract;

        if (canBlockCustomerSoftwareUpdate)
            yield return CustomerManagementActionType.BlockUpdate;
    }

    /// <summary>
    /// Values that are not a CustomerManagementActionType are ignored. Export sends the PcfCodes of
    /// the selected rows only.
    /// </summary>
    private async Task OnActionTypeSelectedAsync(object actionType)
    {
        if (actionType is CustomerManagementActionType filterDropdownValue)
        {
            switch (filterDropdownValue)
            {
                case CustomerManagementActionType.Export:
                    await ExportCustomersAsync(_grid.SelectedRows.Select(x => x.PcfCode).ToList());
                    break;
                case CustomerManagementActionType.Unlink:
                    await ShowDetachCustomerModalAsync();
                    break;
                case CustomerManagementActionType.BlockUpdate:
                    await SoftwareDownloadProhibition();
                    break;
                case CustomerManagementActionType.TerminateContract:
                    await OnTerminateContractAsync();
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// The success modal appears only when the modal's result evaluates true.
    /// </summary>
    private async Task SoftwareDownloadProhibition()
    {
        var result = await _softwareDownloadProhibitionModal.Show() as ModalBoolResult;

        if (result)
        {
            await ModalService.ShowSuccessModal(
                Loc["SoftwareDownloadProhibitionModalConfirmTitle"],
                Loc["SoftwareDownloadProhibitionModalConfirmText"]);
        }
    }

    /// <summary>
    /// Gathers licence numbers from every detail row of all selected customers; only an HTTP 200
    /// status from the service counts as success.
    /// </summary>
    private async Task<IModalResult> SaveSoftwareDownloadProhibitionAsync()
    {
        var licenseNumbers = _grid.SelectedRows.SelectMany(r => r.Detail).Select(d => d.LicenceNumber).ToList();
        return new ModalBoolResult(await CustomerManagementService.AddSoftwareDownloadProhibition(licenseNumbers) == (int)System.Net.HttpStatusCode.OK);
    }
    #endregion
}
