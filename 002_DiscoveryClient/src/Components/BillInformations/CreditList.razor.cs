/*
 * Renders a credit list page as a hand-built Blazor render tree, with a remotely paged data grid
 * on desktop and a collapsible list with a "show more" button on mobile. On desktop, the filter
 * inputs write into _filterContext and notify the grid, which then calls RemoteDataAsync. That
 * method turns the grid's sort and filter state into a PaginateQuery through GetSortParameters,
 * GetFields and MapPropertyNameTo, stores it in _currentQuery and asks the view model for the
 * page. Exports reuse the stored query from the first row with an unbounded page size, behind a
 * loading modal that LaunchExportBills closes. Per-row PDF downloads are tracked in
 * _downloadingModels, which drives each row's CanDownload flag and disabled styling.
 */
namespace Discovery.Client.Components.BillInformations;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Claims;
using System.Threading.Tasks;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Modals;
using Discovery.Client.Extensions;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.Buttons.DiscoveryDatalistButton;
using Discovery.Client.Components.Filter;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Helpers;
using Discovery.Client.Shared;
using Discovery.ViewModels.ViewModel;
using Discovery.Dto.Bill;
using Discovery.Dto.Exports;
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.Icon;
using Privivan.Common.Paginate;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Discovery.Client.Components.Download;
using ZalnoMex.Blazor.MVVM;
using Condition = Privivan.Common.Paginate.Condition;
using ModalType = Discovery.BusinessLogic.Enumerations.ModalType;

/// <summary>
/// Besides the list itself, the component implements IWithBreadcrumbPage through Url, Title and
/// AllowedAncestorUrls, which OnInitializedAsync uses when it sets up the breadcrumb.
/// </summary>
public class CreditList : ViewBase<ICreditListViewModel, CreditModel>, IWithBreadcrumbPage
{
    /// <summary>
    /// Credits whose PDF download has started but not yet finished or failed. LaunchDownload,
    /// CanDownloadModel and ReleaseModelDownload each touch this list only inside a lock on it.
    /// </summary>
    private readonly List<CreditModel> _downloadingModels = new();
    /// <summary>
    /// Number of credits requested on mobile. It starts at 5 and grows by ViewModel.ItemsPerPage on
    /// each "show more" click, so with 10 items per page it becomes 15, then 25.
    /// </summary>
    private int _showedItemsNumber = 5;

    /// <summary>
    /// Only LaunchExportBills sets this flag, and it sets it to false after an export.
    /// DisplayExportChoiceCssClass maps false to "hidden".
    /// </summary>
    private bool _displayExportChoice;

    /// <summary>
    /// Cascaded by an enclosing authentication provider. ApplyPolicy awaits it to get the current
    /// user before evaluating a policy.
    /// </summary>
    [CascadingParameter]
    private Task<AuthenticationState>? AuthenticationStateTask { get; set; }

    [Inject]
    private IStringLocalizer<CreditList> Loc { get; set; } = null!;

    [Inject]
    private IJSRuntime JSRuntime { get; set; } = null!;

    [Inject]
    private IModalService ModalService { get; set; } = null!;

    [Inject]
    public INavigationService NavigationService { get; set; } = null!;

    /// <summary>
    /// This parameter is overwritten by CreditExportOutOfRangeMessageAsync and
    /// OnExportTypeSelectedAsync. Each of them builds a fragment that renders its message as raw
    /// markup and passes it to ModalService.ShowModal.
    /// </summary>
    [Parameter]
    public RenderFragment<IModalOptions> ModalContent { get; set; } = null!;

    /// <summary>
    /// Assigned by the component reference capture in BuildDesktopContent, so it stays null until
    /// the first desktop render and stays null on mobile.
    /// </summary>
    private DataGrid<CreditModel> _grid = null!;
    /// <summary>
    /// Captured from the date column so ResetFilter can push a null value to that column's filter.
    /// </summary>
    private DataGridColumn<CreditModel> _dateLocalColumn = null!;
    /// <summary>
    /// Captured only when the typology column is rendered, that is when IsRvdOrExpertPolicy is
    /// true. Otherwise it stays null, and ResetFilter checks for that.
    /// </summary>
    private DataGridColumn<CreditModel> _typologyColumn = null!;
    /// <summary>
    /// A new GUID per component instance. It is used both as the grid's id and as the ContainerId
    /// of its tooltips, so the tooltips of this grid stay tied to this grid's element.
    /// </summary>
    private readonly string _dataGridId = Guid.NewGuid().ToString();
    [Inject]
    private IAuthorizationService AuthorizationService { get; set; } = null!;
    /// <summary>
    /// Assigned by the reference capture in BuildMobileContent. OnFiterNavMenuMobileOpen relies on
    /// it, which only the mobile filter button calls.
    /// </summary>
    private NavMenuMobile? _filterNavMenuMobile;
    /// <summary>
    /// Casts ViewModel to IViewModel&lt;CreditModel&gt; to read IsLoading. The wrapper div gets the
    /// "loaded" class once loading is finished.
    /// </summary>
    private string LoadedClass => ((IViewModel<CreditModel>)ViewModel).IsLoading ? string.Empty : "loaded";
    private string DisplayExportChoiceCssClass => _displayExportChoice ? string.Empty : "hidden";
    /// <summary>
    /// Holds the values typed into the column filters under keys such as "Number",
    /// "TypologyAsString", "AmountAllTaxesAsString", "StartDateLocal" and "EndDateLocal". GetFields
    /// reads the two date keys back when it builds the date filter.
    /// </summary>
    private FilterContext<CreditModel> _filterContext = new();
    /// <summary>
    /// The reset-filter button is disabled whenever the filter context reports that there is
    /// nothing to reset. CancelFilterClass adds the pointer-cursor class only when a reset is
    /// possible.
    /// </summary>
    private bool FilterDisabled => !_filterContext.CanReset();
    /// <summary>
    /// Set to true when a filter changes or a remote load starts, and back to false when
    /// RemoteDataAsync finishes. While it is true, BuildEmptyList renders nothing instead of the
    /// "no result" message.
    /// </summary>
    private bool OnSearchingDatas { get; set; }
    private string CancelFilterClass => FilterDisabled ? "cancel-filter" : "cancel-filter cancel-filter-cursor";
    /// <summary>
    /// Page-size choices shown by DataGridPageEntries. RemoteDataAsync recomputes them from the
    /// total item count after each load.
    /// </summary>
    private int[] _paginationIntValues = DatagridHelper.PaginationStartValues;
    private int _totalItem;
    /// <summary>
    /// Characters accepted by the number filter input, digits only.
    /// </summary>
    private readonly string filterNumberAcceptedChars = "1234567890";
    /// <summary>
    /// Characters accepted by the amount filter input: digits plus comma and dot, so either decimal
    /// separator can be typed.
    /// </summary>
    private readonly string filterAmountAcceptedChars = "1234567890,.";
    /// <summary>
    /// Label of the export dropdown, followed by the total item count in parentheses, for example
    /// "… (42)" when 42 credits match.
    /// </summary>
    private string ExportSelectionText => $"{Loc["ExportSelection"]}  ({ViewModel.TotalItems})";

    /// <summary>
    /// Built in OnInitialized from the TypologyDto enum and fed to the typology filter's select
    /// input.
    /// </summary>
    private Dictionary<string, string> TypologyDictionary;
    /// <summary>
    /// Computed once in OnInitializedAsync from the "RvdOrExpertPolicy" policy. BuildColumns adds
    /// the typology column only when it is true.
    /// </summary>
    private bool IsRvdOrExpertPolicy = false;

    /// <summary>
    /// Grid settings shared by every render. This object is readonly only as a reference: GetFields
    /// changes DetailDefaultVisible on each remote load, depending on whether a typology filter is
    /// active.
    /// </summary>
    private readonly DataGridOptions _options = new()
    {
        ItemsPerPage = new[] { 10, 20, 50, 100 },
        IsExtended = true,
        ExtendedRows = true,
        ShowSelectBoxes = false,
        DisableRowSelection = true,
        ShowSearchBar = false,
        HidePagination = false,
        PreviousPageLabel = "<div class=\"material-icons\">keyboard_arrow_left</div>",
        NextPageLabel = "<div class=\"material-icons\">keyboard_arrow_right</div>",
        ShowHeader = true,
        HidePageEntries = true,
        InlineFilters = true,
        ShowLoader = false,
        RemoteFiltering = true,
        MaxPaginationElement = 7,
        ShowLoaderOnRemoteLoading = true,
        RemoteFilteringMillisecondTimeout = 300
    };

    /// <summary>
    /// The query of the latest remote grid load, kept so LaunchExportBills can export with the same
    /// sort and filters. It stays null until the grid has loaded once, which never happens on
    /// mobile.
    /// </summary>
    private PaginateQuery? _currentQuery;

    /// <summary>
    /// Single-element array passed as FilterFormats to the date column, built by FormatHelper from
    /// the "dd/MM/yy" pattern.
    /// </summary>
    private static readonly string[] DateTimeFormats = { FormatHelper.GetCultureFormat<DateTime>("dd/MM/yy") };

    /// <inheritdoc />
    protected override void OnInitialized()
    {
        // The base call comes first so ViewModel is set up before its page size is assigned below.
        base.OnInitialized();

        if(ViewModel != null)
        {
            // _grid is still null here because the reference capture runs only during rendering.
            // On first initialization the page size therefore falls back to the first option, 10.
            ViewModel.ItemsPerPage = _grid?.ItemsPerPage ?? _options.ItemsPerPage.First();
        }

        // Prepares the typology filter options before the first render, which reads them.
        TypologyDictionary = FilterHelper.EnumToFilterDictionary<TypologyDto>(this);
    }

    /// <summary>
    /// Keeps the view model's page size and the grid's page size in step when the user picks a new
    /// page size in DataGridPageEntries.
    /// </summary>
    private void ItemsPerPageChanged(int itemCount)
    {
        if (ViewModel != null)
        {
            ViewModel.ItemsPerPage = itemCount;
        }

        // The null-conditional call skips the grid when it has not been rendered, as on mobile.
        _grid?.ItemsPerPageChanged(itemCount);
    }

    /// <summary>
    /// Mobile paging by growth: it requests a longer list from the start instead of the next page.
    /// StateHasChanged is needed because BuildMobileContent enumerates ViewModel directly.
    /// </summary>
    private async Task ShowMoreItems()
    {
        _showedItemsNumber += ViewModel.ItemsPerPage;
        await GetCreditList();
        StateHasChanged();
    }

    /// <summary>
    /// Hides the mobile "show more" button once all items are requested. For example, with
    /// TotalItems 12 and _showedItemsNumber 15, the comparison is true and the class is "hidden".
    /// When ViewModel is null, the lifted comparison is false and the button stays visible.
    /// </summary>
    private string ShowMoreItemsHiddenClass =>
    ViewModel?.TotalItems <= _showedItemsNumber
            ? "hidden"
            : string.Empty;

    /// <summary>
    /// Lifecycle method
    /// </summary>
    /// <returns></returns>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // The explicit interface cast is needed to call SetupBreadcrumb through
        // IWithBreadcrumbPage.
        await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
        // Evaluated before the first data load so BuildColumns knows whether to add the typology
        // column.
        IsRvdOrExpertPolicy = await ApplyPolicy("RvdOrExpertPolicy");
        // On mobile, no grid calls RemoteDataAsync, so the initial list is requested here with the
        // starting count of 5.
        if(MediaQueries.IsMobile)
        {
            await GetCreditList();
            StateHasChanged();
        }
    }

    /// <summary>
    /// Evaluates a named authorization policy against the cascaded user and returns whether it
    /// succeeded. The null-forgiving operator assumes the cascading authentication state is
    /// present.
    /// </summary>
    private async Task<bool> ApplyPolicy(string policyName)
    {
        var authState = await AuthenticationStateTask;
        ClaimsPrincipal user = authState!.User;
        var authResult = await AuthorizationService.AuthorizeAsync(user, policyName);
        return authResult.Succeeded;
    }

    /// <summary>
    /// Reset filter datagrid
    /// </summary>
    public async Task ResetFilter()
    {
        // Clears every stored filter value first, so the filter inputs render empty before the
        // grid reloads.
        _filterContext.Reset();
        // Pushing a null value to the date column makes the grid drop its date filter and request
        // data again.
        await _grid.HandleFilterRuleValueChangedAsync(_dateLocalColumn, new ChangeEventArgs { Value = null });
        // The typology column exists only for users who pass the policy, so its captured reference
        // may be null.
        if(_typologyColumn != null)
        {
            await _grid.HandleFilterRuleValueChangedAsync(_typologyColumn, new ChangeEventArgs { Value = null });
        }
    }

    /// <summary>
    /// Mirrors the grid's selection onto the models by setting IsSelected on each item of ViewModel
    /// according to whether the selected set contains it. This costs one Contains scan per item.
    /// </summary>
    private void OnSelectionChange(IEnumerable<CreditModel> selectedItems)
    {
        foreach(CreditModel credit in ViewModel)
        {
            credit.IsSelected = selectedItems.Contains(credit);
        }

        StateHasChanged();
    }

    /// <summary>
    /// Greys out the download icon of a credit whose download is in progress.
    /// </summary>
    private string DisabledButtonCssClass(CreditModel credit) =>
    CanDownloadModel(credit)
        ? string.Empty
        : "disabled";

    /// <summary>
    /// Called by FileDownloader when a download starts, with the Identifier that was given to it,
    /// here the CreditModel. The nested lock in CanDownloadModel is allowed because C# monitor
    /// locks are re-entrant on the same thread. The check keeps the list free of duplicates.
    /// </summary>
    private void LaunchDownload(object objModel)
    {
        CreditModel? model = objModel as CreditModel;

        lock(_downloadingModels)
        {
            if(CanDownloadModel(model!))
            {
                _downloadingModels.Add(model!);
            }
        }
    }

    /// <summary>
    /// A credit can be downloaded when it is not in the in-progress list. Contains uses
    /// CreditModel's equality.
    /// </summary>
    private bool CanDownloadModel(CreditModel credit)
    {
        lock(_downloadingModels)
        {
            return !_downloadingModels.Contains(credit);
        }
    }

    /// <summary>
    /// Called when FileDownloader reports completion. It frees the credit so its button is enabled
    /// on the next render.
    /// </summary>
    private Task DownloadSuccess(object objModel)
    {
        CreditModel? model = objModel as CreditModel;

        ReleaseModelDownload(model!);
        return Task.CompletedTask;
    }

    /// <summary>
    /// On failure, the error modal is started without awaiting it, so the credit is freed right
    /// away rather than after the modal.
    /// </summary>
    private Task DownloadFailed(object objModel)
    {
        CreditModel? model = objModel as CreditModel;

        _ = DownloadUnavailableUserMessage();

        ReleaseModelDownload(model!);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Shows a localized error modal. It returns a completed task because ShowErrorModal is called
    /// without being awaited.
    /// </summary>
    private Task DownloadUnavailableUserMessage()
    {
        ModalService.ShowErrorModal(Loc["DownloadUnavailableTitle"], Loc["DownloadUnavailableText"]);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Removes the credit from the in-progress list. Removing a credit that is not in the list has
    /// no effect.
    /// </summary>
    private void ReleaseModelDownload(CreditModel credit)
    {
        lock(_downloadingModels)
        {
            _downloadingModels.Remove(credit);
        }
    }

    /// <summary>
    /// Waits five seconds, then frees the credit and re-renders so its button becomes usable again.
    /// </summary>
    private async Task DownloadModel(CreditModel credit)
    {
        await Task.Delay(5000);
        ReleaseModelDownload(credit);
        StateHasChanged();
    }

    /// <summary>
    /// Asks the view model for the first _showedItemsNumber credits. The mobile view renders from
    /// ViewModel itself rather than from the returned list.
    /// </summary>
    private async Task<IEnumerable<CreditModel>> GetCreditList()
    {
        PaginatedResponse<CreditModel> response = await ViewModel?.GetCreditsAsync(_showedItemsNumber)!;
        return response.Datas; ;
    }

    /// <summary>
    /// Scrolls only when a credit card is expanded. It calls the JS function "scrollToY"
    /// synchronously with the card id and 50 as its third argument. The cast requires an in-process
    /// JS runtime, as in Blazor WebAssembly; any other runtime would throw InvalidCastException.
    /// </summary>
    private void ScrollToMobileCredit(Collapsible self)
    {

        if(self.Collapsed == true)
        {
            return;
        }

        ((IJSInProcessRuntime)JSRuntime).InvokeVoid("scrollToY", self.Id, null, 50);
    }



    private void OnFiterNavMenuMobileOpen()
    {
        // The null-forgiving operator relies on the mobile render having captured the menu, which
        // is true whenever this mobile-only button exists.
        _filterNavMenuMobile!.OpenMenu();
    }
    /// <summary>
    /// Shows a warning modal with a fixed, non-localized message under the localized title.
    /// </summary>
    private async Task UnImplementedMessage()
    {
        await ModalService.ShowWarningModal(Loc["Title"], "Cette fonction n'est pas encore implémentée.");
    }
    /// <summary>
    /// Download handler that only shows the warning modal from UnImplementedMessage.
    /// </summary>
    private async Task OnDownloadAsync(CreditModel model)
    {
        await UnImplementedMessage().ConfigureAwait(false);
    }
    /// <summary>
    /// Called after a page change. It asks JS to scroll instantly to the first element matching
    /// ".pagination" so the pager stays in view.
    /// </summary>
    private void ScrollToPaginationButtons()
    {
        ((IJSInProcessRuntime)JSRuntime).InvokeVoid("scrollToYByQuerySelector", ".pagination", null, null, null, "instant");
    }


    /// <inheritdoc />
    public Task<string> Url => Task.FromResult(PageUrls.Credits);

    /// <inheritdoc />
    public Task<string> Title => Task.FromResult(Loc["BreadcrumbTitle"].Value);

    /// <inheritdoc />
    public IEnumerable<string> AllowedAncestorUrls
    {
        get
        {
            yield return PageUrls.BillInformations;
            yield return PageUrls.Home;
        }
    }

    /// <summary>
    /// Forwards a filter change to the grid, which updates that column's filter rule and reloads
    /// through RemoteDataAsync.
    /// </summary>
    private async Task OnDataGridValueChanged(DataGridColumn<CreditModel> filterContext, ChangeEventArgs value)
        => await _grid.HandleFilterRuleValueChangedAsync(filterContext, value);

    /// <summary>
    /// Used by the text and select filters. It marks a search as running so the empty template
    /// stays blank, then stores the value in _filterContext, and only then notifies the grid, so
    /// the context already holds the value when the reload happens.
    /// </summary>
    private async Task OnDataGridValueChangedWithFilterContext(DataGridColumn<CreditModel> filterContext, ChangeEventArgs value, string propertyName)
    {
        OnSearchingDatas = true;
        UpdateFilterContext(value, propertyName);
        await OnDataGridValueChanged(filterContext, value);
    }

    /// <summary>
    /// String values go through DatagridHelper.GetValueChangedFromString with their type. Any other
    /// value, including null, is stored unchanged, so clearing an input stores null under that
    /// property name.
    /// </summary>
    private void UpdateFilterContext(ChangeEventArgs value, string propertyName)
    {
        object transformedValue;
        Type currentValueType = value.Value?.GetType();
        switch(currentValueType)
        {
            case not null when currentValueType == typeof(string):
                transformedValue = DatagridHelper.GetValueChangedFromString(currentValueType, value.Value as string)!;
                break;
            default:
                transformedValue = value.Value!;
                break;
        }

        _filterContext.SetValue(
            propertyName,
            transformedValue
            );
    }

    /// <summary>
    /// The grid's remote data provider. It receives the page window, the active column filters and
    /// the sort, and returns the page together with the total count. The cancellation token is
    /// accepted but not passed on.
    /// </summary>
    private async Task<DataGridRemotePageResult<CreditModel>> RemoteDataAsync(
        int skip,
        int take,
        IReadOnlyDictionary<string, DataGridRemoteFilter> filter,
        string sortedColumn,
        SortDirection? sortDirection,
        System.Threading.CancellationToken cancellationToken
        )
    {
        OnSearchingDatas = true;
        // Without a sort column, the query sorts on DateLocal, and GetSortParameters turns the
        // missing direction into descending, so the newest credits come first.
        if(string.IsNullOrWhiteSpace(sortedColumn))
        {
            sortedColumn = nameof(CreditModel.DateLocal);
        }

        // Stored so an export later runs with the same sort and filters as the grid.
        _currentQuery = new PaginateQuery(skip, take, GetSortParameters(sortedColumn, sortDirection), GetFields(filter));
        PaginatedResponse<CreditModel> response = await ViewModel?.GetCreditsAsync(_currentQuery)!;
        _totalItem = response.TotalItems;
        // Recomputes the page-size choices from the new total so DataGridPageEntries offers
        // options that fit the result size.
        _paginationIntValues = DatagridHelper.CalculatePaginationIntArray(_totalItem);

        // Re-renders the page, not only the grid, so the counts in the export label and the
        // page-entries control update.
        StateHasChanged();
        OnSearchingDatas = false;
        return new DataGridRemotePageResult<CreditModel>(response.TotalItems, response.Datas);
    }


    /// <summary>
    /// Builds a single sort parameter. A missing or None direction becomes Descending, Ascending
    /// stays Ascending, and Descending stays Descending. For example, (StringAmountAllTaxes,
    /// Ascending) becomes (AmountAllTaxes, Ascending) through MapPropertyNameTo.
    /// </summary>
    private List<SortParameter> GetSortParameters(string sortedColumn, SortDirection? componentSortDirection)
    {
        List<SortParameter> sortParameters = new();

        var sortDirection = !componentSortDirection.HasValue || componentSortDirection.Value == SortDirection.None ? System.ComponentModel.ListSortDirection.Descending : componentSortDirection == SortDirection.Ascending ? System.ComponentModel.ListSortDirection.Ascending : System.ComponentModel.ListSortDirection.Descending;

        sortParameters.Add(new SortParameter(MapPropertyNameTo(sortedColumn), sortDirection));

        return sortParameters;
    }

    /// <summary>
    /// Converts the grid's filters into API fields keyed by the mapped property names. A null
    /// dictionary gives an empty list. Keys are handled one by one, and the date key can be
    /// skipped.
    /// </summary>
    private List<Field> GetFields(IReadOnlyDictionary<string, DataGridRemoteFilter> filter)
    {
        // The typology filter is the only thing that turns row details on, so the flag is reset at
        // the start of each call.
        _options.DetailDefaultVisible = false;

        List<Field> filters = new();

        if(filter == null)
        {
            return filters;
        }

        foreach(KeyValuePair<string, DataGridRemoteFilter> filterValue in filter)
        {
            // The grid's condition enum is cast to the paginate Condition enum, which assumes both
            // enums share the same underlying values.
            Condition condition = (Condition)filterValue.Value.Condition;

            Field remoteFilter;
            // Les champs nombre, date FOS et montant sont représenté par 2 props dans le ViewModel
            // mais il faut répercuter les filtres sur la props d'origine qui est utilisée par le WebApi
            if(filterValue.Key == nameof(CreditModel.AmountAllTaxes))
            {
                // The decimal amount always uses Equals whatever condition the grid reports. The
                // unboxing cast needs the value to be a boxed decimal, or it throws
                // InvalidCastException.
                remoteFilter = new Field(MapPropertyNameTo(filterValue.Key), Condition.Equals, (decimal)filterValue.Value.Value);
            }
            else if(filterValue.Key == nameof(CreditModel.StringAmountAllTaxes))
            {
                // The displayed amount text is also matched with Equals, but it is sent under the
                // AmountAllTaxes name through MapPropertyNameTo.
                remoteFilter = new Field(MapPropertyNameTo(filterValue.Key), Condition.Equals, filterValue.Value.Value as string);
            }
            else if(filterValue.Key == nameof(CreditModel.Typology))
            {
                // With a typology filter active, the grid shows row details by default.
                _options.DetailDefaultVisible = true;
                remoteFilter = new Field(MapPropertyNameTo(filterValue.Key), condition, filterValue.Value.Value.ToString()!);
            }

            else if(filterValue.Key == nameof(CreditModel.DateLocal))
            {
                // The range comes from the From/To values bound to _filterContext, not from the
                // grid's filter value. The unboxing casts need those stored values to be DateTime,
                // and they are copied into the view model.
                ViewModel.StartDateLocal = (DateTime)_filterContext.GetPropertyValue(nameof(ViewModel.StartDateLocal))!;
                ViewModel.EndDateLocal = (DateTime)_filterContext.GetPropertyValue(nameof(ViewModel.EndDateLocal))!;
                // An unset bound (DateTime.MinValue) skips the date filter entirely. For example,
                // picking only a start date sends no date field until an end date is chosen.
                if(ViewModel.StartDateLocal == DateTime.MinValue || ViewModel.EndDateLocal == DateTime.MinValue)
                {
                    continue;
                }

                // Sends both bounds as a two-element array with the grid's condition, which the
                // date column sets to Between.
                remoteFilter = new Field(MapPropertyNameTo(filterValue.Key), condition, new[] { ViewModel.StartDateLocal, ViewModel.EndDateLocal });
            }
            else
            {
                // Remaining columns, such as Number, are sent as strings with the grid's
                // condition. A non-string value becomes null through the as cast.
                remoteFilter = new Field(MapPropertyNameTo(filterValue.Key), condition, filterValue.Value.Value as string);
            }

            filters.Add(remoteFilter);
        }

        return filters;
    }

    /// <summary>
    /// Only StringAmountAllTaxes actually changes here, to AmountAllTaxes. Number, DateLocal,
    /// AmountAllTaxes and any other name come back unchanged.
    /// </summary>
    private string MapPropertyNameTo(string propertyName)
    {
        if(propertyName == nameof(CreditModel.Number))
        {
            return nameof(CreditModel.Number);
        }

        if(propertyName == nameof(CreditModel.DateLocal))
        {
            return nameof(CreditModel.DateLocal);
        }

        if(propertyName == nameof(CreditModel.AmountAllTaxes) || propertyName == nameof(CreditModel.StringAmountAllTaxes))
        {
            return nameof(CreditModel.AmountAllTaxes);
        }

        return propertyName;
    }

    /// <summary>
    /// Inserts ExportItemsLimit into the localized template and shows it as raw markup in a warning
    /// modal.
    /// </summary>
    private async Task CreditExportOutOfRangeMessageAsync()
    {
        string message = string.Format(Loc["CreditExportOutOfRangeMessage"], ViewModel.ExportItemsLimit);

        ModalContent = options =>
        {
            return builder =>
            {
                builder.AddMarkupContent(0, message);
            };
        };
        ModalOptions modalOptions = new(ModalType.Warning, Loc["CreditExportOutOfRangeMessageTitle"], new ModalCloseButton(false));

        await ModalService.ShowModal(ModalContent, modalOptions);
    }

    private async Task OnExportTypeSelectedAsync(object exportType)
    {
        // When the view model reports that too many items are selected for export, the limit
        // message is shown instead and nothing is exported.
        if(ViewModel.ExportItemsOutOfLimits)
        {
            await CreditExportOutOfRangeMessageAsync();
            return;
        }

        ModalContent = options =>
        {
            return builder =>
            {
                builder.AddMarkupContent(0, Loc["CreditExportingMessage"]);
            };
        };

        // The boxed enum is unboxed before the export call. Both the desktop choices and the
        // mobile PDF button pass an enum value here.
        ExportType currentExportType = (ExportType)exportType;

        // The loading modal cannot be dismissed by the user. Only a CloseModal call removes it, at
        // the end of LaunchExportBills or when the export fails.
        ModalOptions modalOptions = new(ModalType.Loading, Loc["CreditExportingMessageTitle"], new ModalCloseButton(false));
        modalOptions.ClickBackgroundCloseModal = false;
        modalOptions.AddCloseButton = false;

        // The loading modal is shown first, then the export runs while it is displayed.
        // LaunchExportBills closes that modal when it finishes.
        var showModalTask = ModalService.ShowModal(ModalContent, modalOptions);
        // The export runs while the modal is showing. The modal task is awaited only after the
        // export has closed it, so the await can complete.
        try
        {
            await LaunchExportBills(currentExportType);
        }
        catch
        {
            // Closes the loading modal before rethrowing, so a failed export does not leave the
            // non-dismissable modal on screen.
            await ModalService.CloseModal(new ModalResult<bool>(), false);
            throw;
        }

        await showModalTask;
    }

    private async Task LaunchExportBills(ExportType currentExportType)
    {
        // With no stored grid query, for example on mobile, a default query is used. Otherwise the
        // stored sort and filters are copied into a query that starts at row 0.
        PaginateQuery query = _currentQuery == null
            ? new PaginateQuery()
            : new PaginateQuery(0, int.MaxValue, _currentQuery.SortParameters, _currentQuery.Fields);

        // The page size is raised to int.MaxValue so the export covers every row matching the
        // current filter and sort, not only the visible page. A separate query object is used,
        // starting from the first row.
        query.PageSize = int.MaxValue;
        // The export covers all matching rows in the chosen format.
        ExportDataDto exportedData = await ViewModel.ExportCreditsAsync(currentExportType, query);
        // The file is downloaded only when the export returned data. The modal is closed in both
        // cases.
        if(exportedData?.Datas != null)
        {
            ((IJSInProcessRuntime)JSRuntime).InvokeVoid("downloadFileFast", exportedData.FileName, exportedData.FileName.GetMimeTypeFromFileName(), exportedData.Datas);
        }

        _displayExportChoice = false;
        await ModalService.CloseModal(new ModalResult<bool>(), false);
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Microsoft.AspNetCore.Components.Web.Extensions.Head.Title>(0);
        builder.AddAttribute(1, "Value", Loc["TitlePage"].Value);
        builder.CloseComponent();
        builder.AddMarkupContent(2, "\n");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "page-loading-area " + LoadedClass);
        if(!MediaQueries.IsMobile)
        {
            BuildDesktopContent(builder);
        }
        else
        {
            BuildMobileContent(builder);
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Renders the header with page entries, the export dropdown and, for AccountingAccessPolicy,
    /// the account extract button. Below it sits the remote data grid, whose reference is captured
    /// into _grid for ResetFilter, ItemsPerPageChanged and the column filters.
    /// </summary>
    private void BuildDesktopContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "sub-content");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "list-header");
        builder.OpenComponent<DataGridPageEntries>(9);
        builder.AddAttribute(10, "Label", Loc["ElementPerPage"].Value);
        builder.AddAttribute(11, "ItemsPerPage", _paginationIntValues);
        builder.AddAttribute(12, "ItemsPerPageChanged", EventCallback.Factory.Create<int>(this, ItemsPerPageChanged));
        builder.AddAttribute(13, "ShowAllPagesSwitch", (bool?)false);
        // The total item count comes from the view model, which RemoteDataAsync refreshes on each
        // load.
        builder.AddAttribute(14, "ItemsCount", ViewModel.TotalItems);
        builder.CloseComponent();
        builder.AddMarkupContent(15, "\n                ");
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "sub-header");
        builder.OpenComponent<DiscoveryDatalistButton>(18);
        builder.AddAttribute(19, "ButtonText", ExportSelectionText);
        builder.AddAttribute(20, "DatalistContent", (RenderFragment)BuildExportChoices);
        builder.CloseComponent();
        builder.AddMarkupContent(25, "\n                    ");
        builder.OpenComponent<AuthorizeView>(26);
        builder.AddAttribute(27, "Policy", "AccountingAccessPolicy");
        // AuthorizeView renders the separator and the extract button only for users who pass
        // AccountingAccessPolicy.
        builder.AddAttribute(28, "Authorized", (RenderFragment<AuthenticationState>)(state => authorizedBuilder =>
        {
            authorizedBuilder.AddMarkupContent(29, "<div class=\"vertical-separator\"></div>\n                            ");
            authorizedBuilder.OpenComponent<AccountExtractButton>(30);
            authorizedBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(31, "\n            ");
        builder.OpenComponent<Spacer4>(32);
        builder.AddAttribute(33, "Vertical", true);
        builder.CloseComponent();
        builder.AddMarkupContent(34, "\n            ");
        builder.OpenElement(35, "div");
        builder.OpenComponent<DataGrid<CreditModel>>(36);
        // The grid pulls each page, sort and filter change through RemoteDataAsync instead of
        // holding the list itself.
        builder.AddAttribute(37, "RemoteDataProvider", new DataGridRemoteDataProvider<CreditModel>(RemoteDataAsync));
        builder.AddAttribute(38, "class", "no-alternate-color box-shadow");
        builder.AddAttribute(39, "Options", _options);
        builder.AddAttribute(40, "id", _dataGridId);
        builder.AddAttribute(41, "SelectionChanged", EventCallback.Factory.Create<IEnumerable<CreditModel>>(this, OnSelectionChange));
        // Each page change scrolls to the pager.
        builder.AddAttribute(42, "OnPageChanged", EventCallback.Factory.Create<int>(this, _ => ScrollToPaginationButtons()));
        builder.AddAttribute(43, "IdDatagrid", _dataGridId);
        builder.AddAttribute(44, "EmptyListTemplate", (RenderFragment)BuildEmptyList);
        builder.AddAttribute(48, "HeaderTemplate", (RenderFragment)(headerBuilder =>
        {
            headerBuilder.OpenComponent<DataGridHeader<CreditModel>>(49);
            headerBuilder.AddAttribute(50, "SortNone", DatagridHelper.SortNone);
            headerBuilder.AddAttribute(51, "SortAscending", DatagridHelper.SortAscending);
            headerBuilder.AddAttribute(52, "SortDescending", DatagridHelper.SortDescending);
            headerBuilder.CloseComponent();
        }));
        builder.AddAttribute(53, "ColumnsTemplate", (RenderFragment)BuildColumns);
        builder.AddComponentReferenceCapture(177, value => _grid = (DataGrid<CreditModel>)value);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Adds one choice per ExportType value. Each lambda captures the foreach variable, which is
    /// fresh per iteration in C#, so each button passes its own export type.
    /// </summary>
    private void BuildExportChoices(RenderTreeBuilder builder)
    {
        foreach(object exportType in Enum.GetValues(typeof(Discovery.BusinessLogic.Enumerations.ExportType)))
        {
            builder.OpenComponent<DatalistButtonData>(21);
            builder.AddAttribute(22, "value", exportType);
            builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnExportTypeSelectedAsync(exportType).ConfigureAwait(false)));
            builder.AddAttribute(24, "Label", StringHelper.TranslateEnum(this, exportType, null));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// While a search is running, the empty template renders nothing so "no result" does not flash
    /// before the data arrives.
    /// </summary>
    private void BuildEmptyList(RenderTreeBuilder builder)
    {
        if(!OnSearchingDatas)
        {
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "no-result");
            builder.AddContent(47, Loc["NoResult"].Value);
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Columns in display order: number, typology (only when IsRvdOrExpertPolicy), date, amount,
    /// then actions. Each filter input writes into _filterContext and notifies the grid.
    /// </summary>
    private void BuildColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DataGridColumn<CreditModel>>(54);
        builder.AddAttribute(55, "Name", Loc["Number"].Value);
        builder.AddAttribute(56, "IsOrderable", true);
        builder.AddAttribute(57, "IsFilterable", true);
        builder.AddAttribute(58, "PropertyExpression", (Expression<Func<CreditModel, object>>)(model => model.Number));
        builder.AddAttribute(59, "Filter", (RenderFragment<DataGridColumn<CreditModel>>)(filterContext => filterBuilder =>
        {
            filterBuilder.OpenComponent<DiscoveryInputText>(60);
            filterBuilder.AddAttribute(61, "AcceptedChars", filterNumberAcceptedChars);
            filterBuilder.AddAttribute(62, "UseEditForm", false);
            filterBuilder.AddAttribute(63, "Label", Loc["NumberPlaceholder"].Value);
            // Both the input and change callbacks forward the value, so the filter reacts while
            // typing and on commit.
            filterBuilder.AddAttribute(64, "OnInputCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, value => OnDataGridValueChangedWithFilterContext(filterContext, value, "Number")));
            filterBuilder.AddAttribute(65, "Value", _filterContext.CreateValue<string>("Number", null));
            filterBuilder.AddAttribute(66, "ValueChanged", EventCallback.Factory.Create<string>(this, _filterContext.CreateEventCallback<string, string>("Number", null)));
            filterBuilder.AddAttribute(67, "OnChangeCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, value => OnDataGridValueChangedWithFilterContext(filterContext, value, "Number")));
            filterBuilder.CloseComponent();
        }));
        builder.AddAttribute(68, "Template", (RenderFragment<CreditModel>)(context => cellBuilder =>
        {
            cellBuilder.OpenElement(69, "div");
            cellBuilder.AddAttribute(70, "class", "sub-cell");
            cellBuilder.AddContent(71, context.Number);
            cellBuilder.CloseElement();
        }));
        builder.CloseComponent();

        // Users who do not pass the policy get no typology column and no typology filter.
        if(IsRvdOrExpertPolicy)
        {
            builder.OpenComponent<DataGridColumn<CreditModel>>(72);
            builder.AddAttribute(73, "Name", Loc["Typology"].Value);
            builder.AddAttribute(74, "IsFilterable", true);
            builder.AddAttribute(75, "PropertyExpression", (Expression<Func<CreditModel, object>>)(model => model.Typology));
            builder.AddAttribute(76, "Filter", (RenderFragment<DataGridColumn<CreditModel>>)(filterContext => filterBuilder =>
            {
                filterBuilder.OpenComponent<DiscoveryInputSelect>(77);
                filterBuilder.AddAttribute(78, "placeholder", Loc["TypologyPlaceHolder"].Value);
                filterBuilder.AddAttribute(79, "Data", TypologyDictionary);
                filterBuilder.AddAttribute(80, "Value", _filterContext.CreateValue<string>("TypologyAsString", null));
                filterBuilder.AddAttribute(81, "ValueChanged", EventCallback.Factory.Create<string>(this, _filterContext.CreateEventCallback<string, string>("TypologyAsString", null)));
                // The select sends its value under "TypologyAsString", while the grid reports the
                // column as Typology, which GetFields handles.
                filterBuilder.AddAttribute(82, "OnChange", EventCallback.Factory.Create<ChangeEventArgs>(this, value => OnDataGridValueChangedWithFilterContext(filterContext, value, "TypologyAsString")));
                filterBuilder.AddAttribute(83, "focusClass", "list-selected-focus");
                filterBuilder.CloseComponent();
            }));
            builder.AddAttribute(84, "Template", (RenderFragment<CreditModel>)(context => cellBuilder =>
            {
                cellBuilder.OpenElement(85, "div");
                cellBuilder.AddAttribute(86, "class", "sub-cell datagrid-master-cell");
                cellBuilder.OpenElement(87, "div");
                cellBuilder.AddContent(88, StringHelper.TranslateEnum(this, context.Typology, null));
                cellBuilder.CloseElement();
                cellBuilder.CloseElement();
            }));
            builder.AddComponentReferenceCapture(89, value => _typologyColumn = (DataGridColumn<CreditModel>)value);
            builder.CloseComponent();
        }

        builder.OpenComponent<DataGridColumn<CreditModel>>(90);
        builder.AddAttribute(91, "Name", Loc["Date"].Value);
        builder.AddAttribute(92, "IsOrderable", true);
        builder.AddAttribute(93, "IsFilterable", true);
        // A Between condition with default descending sort on this column matches the DateLocal
        // default that RemoteDataAsync and GetSortParameters apply.
        builder.AddAttribute(94, "FilterCondition", (Privivan.Blazor.Components.Condition?)Privivan.Blazor.Components.Condition.Between);
        builder.AddAttribute(95, "PropertyExpression", (Expression<Func<CreditModel, object>>)(model => model.DateLocal));
        builder.AddAttribute(96, "FilterFormats", (IEnumerable<string>)DateTimeFormats);
        builder.AddAttribute(97, "DefaultSortDirection", SortDirection.Descending);
        builder.AddAttribute(98, "IsDefaultSort", true);
        builder.AddAttribute(99, "Filter", (RenderFragment<DataGridColumn<CreditModel>>)(filterContext => filterBuilder =>
        {
            // The calendar is wrapped in an EditForm bound to the view model because it is used
            // with UseEditForm set to true.
            filterBuilder.OpenComponent<EditForm>(100);
            filterBuilder.AddAttribute(101, "Model", ViewModel);
            filterBuilder.AddAttribute(102, "ChildContent", (RenderFragment<EditContext>)(editContext => formBuilder =>
            {
                formBuilder.OpenComponent<DiscoveryInputCalendar>(103);
                formBuilder.AddAttribute(104, "Label", Loc["DatePlaceholder"].Value);
                formBuilder.AddAttribute(105, "UseEditForm", true);
                // The picked range is sent to the grid as the filter value, while From and To are
                // stored separately in _filterContext, where GetFields reads them.
                formBuilder.AddAttribute(106, "RangeChanged", EventCallback.Factory.Create<DateTime[]>(this, range => OnDataGridValueChanged(filterContext, new ChangeEventArgs { Value = range })));
                formBuilder.AddAttribute(107, "From", _filterContext.CreateValue<DateTime>("StartDateLocal", null));
                formBuilder.AddAttribute(108, "FromChanged", EventCallback.Factory.Create<DateTime>(this, _filterContext.CreateEventCallback<DateTime, DateTime>("StartDateLocal", null)));
                formBuilder.AddAttribute(109, "To", _filterContext.CreateValue<DateTime>("EndDateLocal", null));
                formBuilder.AddAttribute(110, "ToChanged", EventCallback.Factory.Create<DateTime>(this, _filterContext.CreateEventCallback<DateTime, DateTime>("EndDateLocal", null)));
                formBuilder.CloseComponent();
            }));
            filterBuilder.CloseComponent();
        }));
        builder.AddAttribute(111, "Template", (RenderFragment<CreditModel>)(context => cellBuilder =>
        {
            cellBuilder.OpenElement(112, "div");
            cellBuilder.AddAttribute(113, "class", "sub-cell");
            cellBuilder.AddContent(114, context.DateLocal.ToString("d"));
            cellBuilder.CloseElement();
        }));
        builder.AddComponentReferenceCapture(115, value => _dateLocalColumn = (DataGridColumn<CreditModel>)value);
        builder.CloseComponent();
        builder.AddMarkupContent(116, "\n\n                        ");

        builder.OpenComponent<DataGridColumn<CreditModel>>(117);
        builder.AddAttribute(118, "Name", Loc["AmountAllTaxes"].Value);
        builder.AddAttribute(119, "IsOrderable", true);
        builder.AddAttribute(120, "IsFilterable", true);
        // The column binds to the string amount. That is why GetFields and MapPropertyNameTo
        // translate StringAmountAllTaxes to AmountAllTaxes for the API.
        builder.AddAttribute(121, "PropertyExpression", (Expression<Func<CreditModel, object>>)(model => model.StringAmountAllTaxes));
        builder.AddAttribute(122, "TextAlignment", Alignment.Right);
        builder.AddAttribute(123, "Filter", (RenderFragment<DataGridColumn<CreditModel>>)(filterContext => filterBuilder =>
        {
            filterBuilder.OpenComponent<DiscoveryInputText>(124);
            filterBuilder.AddAttribute(125, "AcceptedChars", filterAmountAcceptedChars);
            filterBuilder.AddAttribute(126, "UseEditForm", false);
            filterBuilder.AddAttribute(127, "Label", Loc["AmountAllTaxesPlaceholder"].Value);
            filterBuilder.AddAttribute(128, "OnInputCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, value => OnDataGridValueChangedWithFilterContext(filterContext, value, "AmountAllTaxesAsString")));
            filterBuilder.AddAttribute(129, "Value", _filterContext.CreateValue<string>("AmountAllTaxesAsString", null));
            filterBuilder.AddAttribute(130, "ValueChanged", EventCallback.Factory.Create<string>(this, _filterContext.CreateEventCallback<string, string>("AmountAllTaxesAsString", null)));
            filterBuilder.AddAttribute(131, "OnChangeCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, value => OnDataGridValueChangedWithFilterContext(filterContext, value, "AmountAllTaxesAsString")));
            filterBuilder.CloseComponent();
        }));
        builder.AddAttribute(132, "Template", (RenderFragment<CreditModel>)(context => cellBuilder =>
        {
            cellBuilder.OpenElement(133, "div");
            cellBuilder.AddAttribute(134, "class", "sub-cell");
            cellBuilder.AddContent(135, context.StringAmountAllTaxes);
            cellBuilder.CloseElement();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(136, "\n\n                        ");

        builder.OpenComponent<DataGridColumn<CreditModel>>(137);
        builder.AddAttribute(138, "DisabledDefaultTooltip", true);
        builder.AddAttribute(139, "Name", Loc["Actions"].Value);
        builder.AddAttribute(140, "IsOrderable", false);
        builder.AddAttribute(141, "IsFilterable", true);
        builder.AddAttribute(142, "Width", DatagridHelper.ActionColumnWidth(1));
        // The actions column's filter cell holds the reset-filter button, disabled while there is
        // nothing to reset.
        builder.AddAttribute(143, "Filter", (RenderFragment<DataGridColumn<CreditModel>>)(filterContext => filterBuilder =>
        {
            filterBuilder.OpenComponent<Tooltip>(144);
            filterBuilder.AddAttribute(145, "ContainerId", _dataGridId);
            filterBuilder.AddAttribute(146, "TooltipAnchor", (RenderFragment<bool>)(isVisible => anchorBuilder =>
            {
                anchorBuilder.OpenElement(147, "button");
                anchorBuilder.AddAttribute(148, "disabled", FilterDisabled);
                anchorBuilder.AddAttribute(149, "class", CancelFilterClass);
                anchorBuilder.AddAttribute(150, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetFilter));
                anchorBuilder.AddContent(151, IconsManager.GetSvg(Icons.FilterOff));
                anchorBuilder.CloseElement();
            }));
            filterBuilder.AddAttribute(152, "TooltipContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.AddContent(153, Loc["ResetFilter"].Value);
            }));
            filterBuilder.CloseComponent();
        }));
        builder.AddAttribute(154, "Template", (RenderFragment<CreditModel>)(model => cellBuilder =>
        {
            cellBuilder.OpenElement(155, "div");
            cellBuilder.AddAttribute(156, "class", "grid-btns");
            // Keys each row's buttons by the model's hash code so Blazor keeps the right
            // downloader with the right credit across re-renders.
            cellBuilder.SetKey(model.GetHashCode());
            cellBuilder.OpenComponent<Tooltip>(157);
            cellBuilder.AddAttribute(158, "ContainerId", _dataGridId);
            cellBuilder.AddAttribute(159, "Mode", TooltipMode.Hover);
            cellBuilder.AddAttribute(160, "TooltipAnchor", (RenderFragment<bool>)(isVisible => anchorBuilder =>
            {
                anchorBuilder.OpenComponent<FileDownloader>(161);
                // FileDownloader gets the credit as its Identifier, which comes back as the object
                // argument of LaunchDownload, DownloadFailed and DownloadSuccess. The file is
                // named after the credit number, for example "12345.pdf".
                anchorBuilder.AddAttribute(162, "Url", model.DowloadLink);
                anchorBuilder.AddAttribute(163, "FileName", $"{model.Number}.pdf");
                anchorBuilder.AddAttribute(164, "Identifier", model);
                anchorBuilder.AddAttribute(165, "DownloadStarted", EventCallback.Factory.Create<object>(this, LaunchDownload));
                anchorBuilder.AddAttribute(166, "DownloadFailed", EventCallback.Factory.Create<object>(this, DownloadFailed));
                anchorBuilder.AddAttribute(167, "DownloadFinished", EventCallback.Factory.Create<object>(this, DownloadSuccess));
                // CanDownload and the icon's disabled class are both derived from
                // _downloadingModels at render time.
                anchorBuilder.AddAttribute(168, "CanDownload", CanDownloadModel(model));
                anchorBuilder.AddAttribute(169, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.OpenComponent<IconComponent>(170);
                    iconBuilder.AddAttribute(171, "class", DisabledButtonCssClass(model));
                    iconBuilder.AddAttribute(172, "IconStyle", IconStyle.Filled);
                    iconBuilder.AddAttribute(173, "Icon", Icons.Download);
                    iconBuilder.AddAttribute(174, "Size", IconSize.Medium);
                    iconBuilder.CloseComponent();
                }));
                anchorBuilder.CloseComponent();
            }));
            cellBuilder.AddAttribute(175, "TooltipContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.AddContent(176, Loc["Download"].Value);
            }));
            cellBuilder.CloseComponent();
            cellBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Mobile layout: a fullscreen filter menu, the filter and PDF export buttons, one collapsible
    /// card per credit in ViewModel, and a "show more" button that ShowMoreItemsHiddenClass hides
    /// once all items are requested.
    /// </summary>
    private void BuildMobileContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(178, "div");
        builder.AddAttribute(179, "class", "model-list-header");
        builder.OpenComponent<NavMenuMobile>(180);
        builder.AddAttribute(181, "Display", NavMenuDisplay.Fullscreen);
        builder.AddAttribute(182, "class", "mobile-page-ctn input");
        builder.AddAttribute(183, "BodyDataAttribute", "navmenumobile_filter");
        builder.AddAttribute(184, "HeaderTemplate", (RenderFragment)(headerBuilder =>
        {
            headerBuilder.OpenElement(185, "div");
            headerBuilder.AddContent(186, Loc["Filter"].Value);
            headerBuilder.CloseElement();
        }));
        builder.AddAttribute(187, "BodyTemplate", (RenderFragment)(bodyBuilder =>
        {
            // The view model is cascaded to CreditFilter, and CreditFilter also gets the current
            // item count to request.
            bodyBuilder.OpenComponent<CascadingValue<ICreditListViewModel>>(188);
            bodyBuilder.AddAttribute(189, "Value", ViewModel);
            bodyBuilder.AddAttribute(190, "ChildContent", (RenderFragment)(valueBuilder =>
            {
                valueBuilder.OpenComponent<CreditFilter>(191);
                valueBuilder.AddAttribute(192, "ItemToShow", _showedItemsNumber);
                valueBuilder.CloseComponent();
            }));
            bodyBuilder.CloseComponent();
        }));
        // A fixed key built from "FilterMobile" keeps the same menu instance across re-renders.
        builder.SetKey("navmenumobile_" + InputHelper.CreateId("FilterMobile", null));
        builder.AddComponentReferenceCapture(193, value => _filterNavMenuMobile = (NavMenuMobile)value);
        builder.CloseComponent();
        builder.AddMarkupContent(194, "\n            ");
        builder.OpenElement(195, "button");
        builder.AddAttribute(196, "class", "btn-2 cta icon-left filter");
        builder.AddAttribute(197, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnFiterNavMenuMobileOpen));
        builder.OpenElement(198, "div");
        builder.AddAttribute(199, "class", "filter-text");
        builder.OpenElement(200, "span");
        builder.AddAttribute(201, "class", "material-icons");
        builder.AddContent(202, IconsManager.GetSvg(Icons.Filter));
        builder.CloseElement();
        builder.AddMarkupContent(203, "\n                    ");
        builder.OpenElement(204, "span");
        builder.AddAttribute(205, "class", "align-center");
        builder.AddContent(206, Loc["Filter"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(207, "\n                ");
        builder.OpenElement(208, "span");
        builder.AddAttribute(209, "class", "material-icons");
        builder.AddContent(210, IconsManager.GetSvg(Icons.ChevronRight));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(211, "\n            ");
        builder.OpenElement(212, "div");
        builder.AddAttribute(213, "class", "flex-row align-center");
        builder.OpenElement(214, "button");
        builder.AddAttribute(215, "class", "btn-2 cta-2");
        // Mobile offers only the PDF export, labelled with the total item count.
        builder.AddAttribute(216, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnExportTypeSelectedAsync(Discovery.BusinessLogic.Enumerations.ExportType.Pdf).ConfigureAwait(false)));
        builder.OpenElement(217, "span");
        builder.AddContent(218, Loc["ExportToPdf"].Value);
        builder.AddContent(219, " (");
        builder.AddContent(220, ViewModel.TotalItems);
        builder.AddContent(221, ")");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        foreach(CreditModel credit in ViewModel)
        {
            // Cards start collapsed. Toggling one calls ScrollToMobileCredit, which scrolls only
            // when the card opens.
            builder.OpenComponent<Collapsible>(222);
            builder.AddAttribute(223, "Id", InputHelper.CreateId(credit.Number, null));
            builder.AddAttribute(224, "Collapsed", true);
            builder.AddAttribute(225, "MobileOverlay", false);
            builder.AddAttribute(226, "OnToggle", EventCallback.Factory.Create<Collapsible>(this, ScrollToMobileCredit));
            builder.AddAttribute(227, "HeaderTemplate", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.AddContent(228, credit.Number);
            }));
            builder.AddAttribute(229, "ChildContent", (RenderFragment)(contentBuilder => BuildMobileCredit(contentBuilder, credit)));
            // Keys each card by the credit's hash code so expanded state stays with the right
            // credit when the list grows.
            builder.SetKey(credit.GetHashCode());
            builder.CloseComponent();
        }

        builder.OpenElement(273, "div");
        builder.AddAttribute(274, "class", "show-user-btn " + ShowMoreItemsHiddenClass);
        builder.OpenElement(275, "button");
        builder.AddAttribute(276, "class", "btn-2 cta-2");
        builder.AddAttribute(277, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowMoreItems));
        builder.AddContent(278, Loc["ShowMoreCredits"].Value);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Card body showing typology, date and the decimal amount, plus a download button wired to the
    /// same download tracking as the desktop rows.
    /// </summary>
    private void BuildMobileCredit(RenderTreeBuilder builder, CreditModel credit)
    {
        builder.OpenElement(230, "div");
        builder.AddAttribute(231, "class", "user-list-item");
        builder.OpenElement(232, "div");
        builder.OpenElement(233, "span");
        builder.AddAttribute(234, "class", "item-label");
        builder.AddContent(235, Loc["Typology"].Value.ToUpper());
        builder.CloseElement();
        builder.AddMarkupContent(236, "\n                            ");
        builder.OpenElement(237, "span");
        builder.AddAttribute(238, "class", "item-text");
        builder.AddContent(239, StringHelper.TranslateEnum(this, credit.Typology, null));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(240, "\n                        ");
        builder.OpenElement(241, "div");
        builder.OpenElement(242, "span");
        builder.AddAttribute(243, "class", "item-label");
        builder.AddContent(244, Loc["Date"].Value.ToUpper());
        builder.CloseElement();
        builder.AddMarkupContent(245, "\n                            ");
        builder.OpenElement(246, "span");
        builder.AddAttribute(247, "class", "item-text");
        builder.AddContent(248, credit.DateLocal.ToString("d"));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(249, "\n                        ");
        builder.OpenElement(250, "div");
        builder.OpenElement(251, "span");
        builder.AddAttribute(252, "class", "item-label");
        builder.AddContent(253, Loc["AmountAllTaxes"].Value.ToUpper());
        builder.CloseElement();
        builder.AddMarkupContent(254, "\n                            ");
        builder.OpenElement(255, "span");
        builder.AddAttribute(256, "class", "item-text");
        builder.AddContent(257, credit.AmountAllTaxes);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(258, "\n                        ");
        builder.OpenElement(259, "div");
        builder.OpenComponent<FileDownloader>(260);
        builder.AddAttribute(261, "Url", credit.DowloadLink);
        builder.AddAttribute(262, "FileName", $"{credit.Number}.pdf");
        builder.AddAttribute(263, "Identifier", credit);
        builder.AddAttribute(264, "DownloadStarted", EventCallback.Factory.Create<object>(this, LaunchDownload));
        builder.AddAttribute(265, "DownloadFailed", EventCallback.Factory.Create<object>(this, DownloadFailed));
        builder.AddAttribute(266, "DownloadFinished", EventCallback.Factory.Create<object>(this, DownloadSuccess));
        // The same in-progress check as the desktop grid applies, so a credit downloading from one
        // view shows as busy in the other.
        builder.AddAttribute(267, "CanDownload", CanDownloadModel(credit));
        builder.AddAttribute(268, "ChildContent", (RenderFragment)(buttonBuilder =>
        {
            buttonBuilder.OpenElement(269, "button");
            buttonBuilder.AddAttribute(270, "class", "btn-2 cta-2");
            buttonBuilder.OpenElement(271, "div");
            buttonBuilder.AddContent(272, Loc["Download"].Value);
            buttonBuilder.CloseElement();
            buttonBuilder.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }
}
