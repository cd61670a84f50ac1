/*
 * Shows a paged history of online backup events in a data grid whose data, sorting and filtering
 * are all resolved remotely. The grid calls RemoteDataAsync with paging, filter rules and sort
 * order. GetFields turns those rules into Field conditions, and the view model runs the query.
 * Each filter input writes its value both into the shared _filterContext and into the grid's
 * filter rule. GetFields reads the date bounds back from that context, and ResetFilter clears both
 * stores together. The grid is drawn only when loading has finished and the device is not mobile.
 * The page also registers itself as a breadcrumb entry.
 */
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.Icon;
using Privivan.Common.Paginate;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Filter;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Helpers;
using Discovery.Client.Shared;
using Discovery.ViewModels.ViewModel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;
using System.Linq.Expressions;
using GridCondition = Privivan.Blazor.Components.Condition;
using SortDirection = Privivan.Blazor.Components.SortDirection;
using String = System.String;

namespace Discovery.Client.Components.OnlineBackups;

/// <summary>
/// Breadcrumb data comes from Url, Title and AllowedAncestorUrls below. ViewModel, from ViewBase,
/// supplies the loading state, the total item count and the remote query.
/// </summary>
public class OnlineBackupHistoryList : ViewBase<IOnlineBackupHistoryViewModel, OnlineBackupHistoryModel>, IWithBreadcrumbPage
{
    #region Definition
    /// <summary>
    /// Page-size choices passed to DataGridPageEntries. They start from the helper's start values,
    /// and each remote load replaces them with values computed from the total item count.
    /// </summary>
    private int[] _paginationIntValues = DatagridHelper.PaginationStartValues;
    /// <summary>
    /// Holds the current filter values by property name. The text boxes, the event picker and the
    /// calendar's From/To bind to it, GetFields reads the date bounds from it, and CanReset on it
    /// decides whether the reset button is enabled.
    /// </summary>
    private readonly FilterContext<OnlineBackupHistoryModel> _filterContext = new FilterContext<OnlineBackupHistoryModel>();

    /// <summary>
    /// Used as the grid element's id, as IdDatagrid and as the tooltip's ContainerId in the action
    /// column, so all three refer to the same element.
    /// </summary>
    private const string DataGridId = "online-backup-history-data-grid";
    /// <summary>
    /// Assigned by the component reference capture only once the grid has rendered. It stays null
    /// while loading and on mobile, where the grid is never built.
    /// </summary>
    private DataGrid<OnlineBackupHistoryModel> _grid = null!;
    /// <summary>
    /// Static, so every instance of this page shares one options object. GetFields writes
    /// DetailDefaultVisible on it, and that change is seen by all instances. ItemsPerPage starts
    /// from the same helper values as _paginationIntValues.
    /// </summary>
    private static readonly DataGridOptions _options = new()
    {
        IsExtended = true,
        ExtendedRows = true,
        ShowSelectBoxes = false,
        DisableRowSelection = false,
        ShowSearchBar = false,
        HidePagination = false,
        ItemsPerPage = DatagridHelper.PaginationStartValues,
        PreviousPageLabel = "<div class=\"material-icons\">keyboard_arrow_left</div>",
        NextPageLabel = "<div class=\"material-icons\">keyboard_arrow_right</div>",
        ShowHeader = true,
        HidePageEntries = true,
        InlineFilters = true,
        ShowLoader = false,
        RemoteFiltering = true,
        MaxPaginationElement = 7,
        ShowLoaderOnRemoteLoading = true,
        RemoteFilteringMillisecondTimeout = 300,
    };

    #endregion

    #region Loc

    [Inject] private IStringLocalizer<OnlineBackupHistoryList> Loc { get; set; } = null!;

    #endregion

    #region JS

    [Inject] private IJSRuntime JSRuntime { get; set; } = null!;

    #endregion

    #region Services

    [Inject] public INavigationService NavigationService { get; set; } = null!;

    #endregion

    #region Html

    /// <summary>
    /// Read through the IViewModel&lt;OnlineBackupHistoryModel&gt; interface. While it is true, the
    /// page renders only the loader, so no grid exists and _grid is not yet captured.
    /// </summary>
    private bool IsLoading => ((IViewModel<OnlineBackupHistoryModel>)ViewModel).IsLoading;

    /// <summary>
    /// Appended to the outer div's class: empty while loading, "loaded" afterwards.
    /// </summary>
    private string LoadedClass => IsLoading ? string.Empty : "loaded";

    #endregion

    /// <summary>
    /// Choices for the event picker. The dictionary is filled once in OnInitialized, before the
    /// first render, so the select never receives null.
    /// </summary>
    private Dictionary<string, string> _backupEventDictionary = null!;

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Only these seven BackupEvent values are offered in the event picker.
        string[] values = new[]
        {
            BackupEvent.BackupToOnlineFolderFailed.ToString(),
            BackupEvent.BackupToOnlineFolderCancelled.ToString(),
            BackupEvent.BackupToOnlineFolderSuccessful.ToString(),
            BackupEvent.CompareLocalAndOnlineFoldersFailed.ToString(),
            BackupEvent.CompareLocalAndOnlineFoldersCancelled.ToString(),
            BackupEvent.CompareLocalAndOnlineFoldersSuccessful.ToString(),
            BackupEvent.UploadTaskFilesFailed.ToString(),
        };

        // We only need the values for the drop-down list
        // The real values to check are the enum values
        _backupEventDictionary = this.EnumToFilterDictionary<BackupEvent>(true, null, values);
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Runs after base initialization and registers the breadcrumb using the members in the
        // IWithBreadcrumb region.
        await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
    }

    #region Methods

    /// <summary>
    /// Adds the pointer-cursor class only when there is something to reset.
    /// </summary>
    private string CancelFilterClass => FilterDisabled ? "cancel-filter" : "cancel-filter cancel-filter-cursor";
    /// <summary>
    /// True when the filter context reports nothing to reset. Both the button's disabled attribute
    /// and its class come from this value.
    /// </summary>
    private bool FilterDisabled => !_filterContext.CanReset();
    /// <summary>
    /// True while a remote query or a filter change is in progress. RenderEmptyList checks it so
    /// the no-result message does not appear mid-search.
    /// </summary>
    private bool OnSearchingDatas { get; set; }

    /// <summary>
    /// Called by DataGridPageEntries to keep the view model's page size and the grid's page size in
    /// step. The grid call is skipped while _grid is still null.
    /// </summary>
    private void ItemsPerPageChanged(int itemCount)
    {
        if (ViewModel != null)
            ViewModel.ItemsPerPage = itemCount;
        _grid?.ItemsPerPageChanged(itemCount);
    }

    /// <summary>
    /// Runs after a page change. The cast yields null when the JS runtime is not in-process, and
    /// the call is then skipped. The script is invoked with the ".pagination" selector and
    /// "instant" behaviour.
    /// </summary>
    private void ScrollToPaginationButtons()
    {
        (JSRuntime as IJSInProcessRuntime)?.InvokeVoid("scrollToYByQuerySelector", ".pagination", null, null, null, "instant");
    }

    /// <summary>
    /// Remote data provider handed to the grid. The grid supplies skip, take, the current filter
    /// rules, the sort column and direction, and a cancellation token. The method returns the total
    /// count and the page items from the view model's response.
    /// </summary>
    private async Task<DataGridRemotePageResult<OnlineBackupHistoryModel>> RemoteDataAsync(
        int skip,
        int take,
        IReadOnlyDictionary<string, DataGridRemoteFilter>? filter,
        string? sortedColumn,
        SortDirection? sortDirection,
        CancellationToken cancellationToken)
    {
        OnSearchingDatas = true;

        // With no sort column, results sort by EventDateTimeUtc, the same property the Date column
        // marks as the default sort. sortDirection is passed on unchanged, even when it is null.
        if (string.IsNullOrWhiteSpace(sortedColumn))
            sortedColumn = "EventDateTimeUtc";

        // The raw filter dictionary and its Field conversion from GetFields are both passed to the
        // view model.
        PaginatedResponse<OnlineBackupHistoryModel> response = await ViewModel?.GetOnlineBackupsAsync(
              skip,
              take,
              filter,
              sortedColumn,
              sortDirection,
              GetFields(filter),
              cancellationToken)!;

        // Page-size options are recomputed from the total, so the selector matches the current
        // result size.
        _paginationIntValues = DatagridHelper.CalculatePaginationIntArray(response.TotalItems);

        // Re-renders so the page-entries component picks up the new _paginationIntValues and
        // ViewModel.TotalItems. The searching flag is cleared only after this.
        StateHasChanged();
        OnSearchingDatas = false;
        return new DataGridRemotePageResult<OnlineBackupHistoryModel>(response.TotalItems, response.Datas);
    }

    /// <summary>
    /// Builds the query conditions from the grid's filter rules, and returns an empty list when
    /// there are no rules. The date rule takes its bounds from the filter context, not from the
    /// rule value. The application name rule yields two fields. Every other rule sends its value as
    /// a string.
    /// </summary>
    private List<Field> GetFields(IReadOnlyDictionary<string, DataGridRemoteFilter>? filter)
    {
        if (filter == null)
            return new List<Field>();

        // Reset detail options
        _options.DetailDefaultVisible = false;
        var fields = new List<Field>();

        foreach (var keyValue in filter)
        {
            var condition = keyValue.Value.Condition;
            Field field;

            if (keyValue.Key == nameof(OnlineBackupHistoryModel.EventDateTimeUtc))
            {
                // Both casts expect the filter context to hold DateTime values under these keys.
                // The DateTime[] that the calendar places in the rule is not read here.
                var startDateTimeLocal = (DateTime)_filterContext.GetPropertyValue(nameof(OnlineBackupHistoryFilter.FilterStartDateTimeLocal))!;
                var endDateTimeLocal = (DateTime)_filterContext.GetPropertyValue(nameof(OnlineBackupHistoryFilter.FilterEndDateTimeLocal))!;

                // DateTime.MinValue marks a bound the user has not set. If either bound is
                // missing, the whole date rule is dropped, so a half-open range applies no date
                // filter.
                if (startDateTimeLocal == DateTime.MinValue)
                    continue;
                if (endDateTimeLocal == DateTime.MinValue)
                    continue;

                // The end bound is pushed to the last second of its day. For example, if
                // OneDayInSecond holds the seconds in one day, a local end of 00:00:00 becomes
                // 23:59:59 that same day, so the whole day is included. Both bounds are then
                // converted to UTC to match EventDateTimeUtc.
                field = new Field(keyValue.Key, condition, new DateTime[] { startDateTimeLocal.ToUniversalTime(), endDateTimeLocal.AddSeconds(ConstantHelper.Time.OneDayInSecond - 1).ToUniversalTime() });
            }
            else if (keyValue.Key == nameof(OnlineBackupHistoryModel.ApplicationName))
            {
                // Use the search text box for product id search
                field = new Field(keyValue.Key, condition, keyValue.Value.Value as string, Operator.Or);
                // The same text is also matched against LicenceNumber. This field is added to the
                // list before the ApplicationName field, which carries Operator.Or. The rule value
                // is expected to be non-null here and in the branch below.
                fields.Add(new Field(nameof(OnlineBackupHistoryModel.LicenceNumber), condition, keyValue.Value.Value!.ToString()));
            }
            else
            {
                // The folder title and event rules take this path, each sending its value's string
                // form with the column's condition.
                field = new Field(keyValue.Key, condition, keyValue.Value.Value!.ToString());
            }

            // A skipped date rule never reaches this point, because the continue statements bypass
            // it.
            fields.Add(field);
        }

        return fields;
    }

    /// <summary>
    /// Used by the text boxes and the event picker. It sets the searching flag, stores the value in
    /// the context, then updates the grid rule. The calendar calls OnDataGridValueChanged directly,
    /// since its From/To are already bound to the context.
    /// </summary>
    private async Task OnDataGridValueChangedWithFilterContext(DataGridColumn<OnlineBackupHistoryModel> filterContext, ChangeEventArgs value, string propertyName)
    {
        OnSearchingDatas = true;
        // The context is written before the grid rule changes, so CanReset and GetFields see the
        // new value when the grid acts on its rule.
        UpdateFilterContext(value, propertyName);
        await OnDataGridValueChanged(filterContext, value);
    }

    /// <summary>
    /// Stores the incoming value under propertyName. Strings go through the helper with
    /// typeof(string), and any other type is stored as it is. A null value has no type, so it falls
    /// to the default branch and null is stored.
    /// </summary>
    private void UpdateFilterContext(ChangeEventArgs value, string propertyName)
    {
        var type = value.Value?.GetType();
        object? valueChanged;
        switch (type)
        {
            case Type t when t == typeof(string):
                valueChanged = DatagridHelper.GetValueChangedFromString(t, value.Value as string, null);
                break;
            default:
                valueChanged = value.Value;
                break;
        }

        _filterContext.SetValue(propertyName, valueChanged);
    }

    private async Task OnDataGridValueChanged(DataGridColumn<OnlineBackupHistoryModel> filterContext, ChangeEventArgs value)
    {
        OnSearchingDatas = true;
        // _grid is used without a null check. The callers are filter templates rendered inside the
        // grid, so the reference has been captured before they can fire.
        await _grid.HandleFilterRuleValueChangedAsync(filterContext, value);
    }

    /// <summary>
    /// Bound to the reset button's onclick. The context is cleared first so FilterDisabled turns
    /// true, then every grid rule is emptied, and only then is the grid asked to refresh.
    /// </summary>
    public async Task ResetFilter()
    {
        _filterContext.Reset();
        // The event picker reports no value set from outside, so the grid's rules are cleared here.
        foreach (var rule in _grid.FilterRules) rule.Value = null;
        await _grid.UpdateFilterAsync();
    }

    #endregion

    #region IWithBreadcrumb

    /// <summary>
    /// Url and Title are returned as already completed tasks, which is what the breadcrumb
    /// interface expects.
    /// </summary>
    public Task<string?> Url => Task.FromResult(PageUrls.OnlineBackupHistory)!;

    public Task<string?> Title => Task.FromResult(Loc["BreadcrumbTitle"].Value)!;

    /// <summary>
    /// Lists the two pages this breadcrumb may sit under: the online backup base page first, then
    /// home.
    /// </summary>
    public IEnumerable<string> AllowedAncestorUrls
    {
        get
        {
            yield return PageUrls.OnlineBackupBase;
            yield return PageUrls.Home;
        }
    }

    #endregion

    #region Rendering

    /// <summary>
    /// Renders the page title, then the outer loading div. Inside that div it draws the loader
    /// while loading, the page-size selector and grid when not on mobile, and nothing otherwise.
    /// Sequence numbers are fixed per call site. Ranges 29–31, 33–36 and 38–158 belong to the
    /// fragment methods, and 159 to the reference capture, so every number is used once.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Microsoft.AspNetCore.Components.Web.Extensions.Head.Title>(0);
        builder.AddAttribute(1, "Value", Loc["TitlePage"].Value);
        builder.CloseComponent();
        builder.AddMarkupContent(2, "\n");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "page-loading-area " + LoadedClass);

        if (IsLoading)
        {
            builder.OpenComponent<Loader>(5);
            builder.CloseComponent();
        }
        else if (!MediaQueries.IsMobile)
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "sub-content");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "list-header");
            builder.OpenComponent<DataGridPageEntries>(10);
            builder.AddAttribute(11, "Label", Loc["ElementPerPage"].Value);
            // The options and ItemsCount both come from the latest remote load, refreshed by the
            // StateHasChanged call in RemoteDataAsync.
            builder.AddAttribute(12, "ItemsPerPage", _paginationIntValues);
            builder.AddAttribute(13, "ItemsPerPageChanged", EventCallback.Factory.Create<int>(this, ItemsPerPageChanged));
            builder.AddAttribute(14, "ShowAllPagesSwitch", (bool?)false);
            builder.AddAttribute(15, "ItemsCount", ViewModel.TotalItems);
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(16, "\n                ");
            builder.OpenComponent<Spacer4>(17);
            builder.AddAttribute(18, "Vertical", true);
            builder.CloseComponent();
            builder.AddMarkupContent(19, "\n                ");

            builder.OpenElement(20, "div");
            builder.OpenComponent<DataGrid<OnlineBackupHistoryModel>>(21);
            // The grid pulls every page through RemoteDataAsync, not from a local list.
            builder.AddAttribute(22, "RemoteDataProvider", new DataGridRemoteDataProvider<OnlineBackupHistoryModel>(RemoteDataAsync));
            builder.AddAttribute(23, "Options", _options);
            builder.AddAttribute(24, "id", DataGridId);
            builder.AddAttribute(25, "class", "box-shadow");
            builder.AddAttribute(26, "IdDatagrid", DataGridId);
            // The new page index is ignored; a page change only scrolls to the pagination buttons.
            builder.AddAttribute(27, "OnPageChanged", EventCallback.Factory.Create<int>(this, _ => ScrollToPaginationButtons()));
            builder.AddAttribute(28, "EmptyListTemplate", (RenderFragment)RenderEmptyList);
            builder.AddAttribute(32, "HeaderTemplate", (RenderFragment)RenderHeader);
            builder.AddAttribute(37, "ColumnsTemplate", (RenderFragment)RenderColumns);
            // Fills _grid after this render, which is the only place the field is set.
            builder.AddComponentReferenceCapture(159, component => _grid = (DataGrid<OnlineBackupHistoryModel>)component);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Shown when the grid has no rows. It renders nothing while OnSearchingDatas is true, so the
    /// message does not flash during a load.
    /// </summary>
    private void RenderEmptyList(RenderTreeBuilder builder)
    {
        if (OnSearchingDatas)
            return;

        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "no-result");
        builder.AddContent(31, Loc["NoResult"].Value);
        builder.CloseElement();
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
        // The sort-state icons come from DatagridHelper.
        builder.OpenComponent<DataGridHeader<OnlineBackupHistoryModel>>(33);
        builder.AddAttribute(34, "SortNone", DatagridHelper.SortNone);
        builder.AddAttribute(35, "SortAscending", DatagridHelper.SortAscending);
        builder.AddAttribute(36, "SortDescending", DatagridHelper.SortDescending);
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds five columns: software, folder name, date, event and action. Each text filter sits in
    /// an EditForm whose model is ViewModel, while the input itself sets UseEditForm to false.
    /// </summary>
    private void RenderColumns(RenderTreeBuilder builder)
    {
        // Software column
        Expression<Func<OnlineBackupHistoryModel, object>> applicationNameExpression = model => model.ApplicationName;
        builder.OpenComponent<DataGridColumn<OnlineBackupHistoryModel>>(38);
        builder.AddAttribute(39, "Name", Loc["SoftwareHeader"].Value);
        builder.AddAttribute(40, "IsOrderable", true);
        builder.AddAttribute(41, "IsFilterable", true);
        builder.AddAttribute(42, "FilterCondition", (GridCondition?)GridCondition.Contains);
        builder.AddAttribute(43, "PropertyExpression", applicationNameExpression);
        builder.AddAttribute(44, "DefaultSortDirection", SortDirection.Descending);
        builder.AddAttribute(45, "Filter", (RenderFragment<DataGridColumn<OnlineBackupHistoryModel>>)(filterContext => filterBuilder =>
        {
            filterBuilder.OpenComponent<EditForm>(46);
            filterBuilder.AddAttribute(47, "Model", (object)ViewModel);
            filterBuilder.AddAttribute(48, "ChildContent", (RenderFragment<EditContext>)(_ => inputBuilder =>
            {
                inputBuilder.OpenComponent<DiscoveryInputText>(49);
                inputBuilder.AddAttribute(50, "UseEditForm", false);
                inputBuilder.AddAttribute(51, "Label", Loc["SoftwarePlaceholder"].Value);
                // Value and ValueChanged bind the box to the filter context entry. Both the input
                // and the change callbacks push the text into the grid rule, so typing and
                // committing each filter the list.
                inputBuilder.AddAttribute(52, "Value", _filterContext.CreateValue<string>(nameof(OnlineBackupHistoryModel.ApplicationName), null));
                inputBuilder.AddAttribute(53, "ValueChanged", EventCallback.Factory.Create<string>(this, _filterContext.CreateEventCallback<string, string>(nameof(OnlineBackupHistoryModel.ApplicationName), null)));
                inputBuilder.AddAttribute(54, "OnInputCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, value => OnDataGridValueChangedWithFilterContext(filterContext, value, nameof(OnlineBackupHistoryModel.ApplicationName))));
                inputBuilder.AddAttribute(55, "OnChangeCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, value => OnDataGridValueChangedWithFilterContext(filterContext, value, nameof(OnlineBackupHistoryModel.ApplicationName))));
                inputBuilder.CloseComponent();
            }));
            filterBuilder.CloseComponent();
        }));
        // Shows the application name with the licence number on a second row, matching the filter
        // that searches both fields.
        builder.AddAttribute(56, "Template", (RenderFragment<OnlineBackupHistoryModel>)(item => cellBuilder =>
        {
            cellBuilder.OpenElement(57, "div");
            cellBuilder.AddAttribute(58, "class", "sub-cell");
            cellBuilder.OpenElement(59, "div");
            cellBuilder.AddContent(60, item.ApplicationName);
            cellBuilder.CloseElement();
            cellBuilder.AddMarkupContent(61, "\n                                        ");
            cellBuilder.OpenElement(62, "div");
            cellBuilder.AddAttribute(63, "class", "second-row");
            cellBuilder.AddContent(64, item.LicenceNumber);
            cellBuilder.CloseElement();
            cellBuilder.CloseElement();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(65, "\n                            ");

        // Folder name column
        Expression<Func<OnlineBackupHistoryModel, object>> titleExpression = model => model.Title;
        builder.OpenComponent<DataGridColumn<OnlineBackupHistoryModel>>(66);
        builder.AddAttribute(67, "Name", Loc["FolderNameHeader"].Value);
        builder.AddAttribute(68, "IsOrderable", true);
        builder.AddAttribute(69, "IsFilterable", true);
        builder.AddAttribute(70, "FilterCondition", (GridCondition?)GridCondition.Contains);
        // Sorting and filtering use Title, while the cell below displays CustomName.
        builder.AddAttribute(71, "PropertyExpression", titleExpression);
        builder.AddAttribute(72, "DefaultSortDirection", SortDirection.Descending);
        builder.AddAttribute(73, "Filter", (RenderFragment<DataGridColumn<OnlineBackupHistoryModel>>)(filterContext => filterBuilder =>
        {
            filterBuilder.OpenComponent<EditForm>(74);
            filterBuilder.AddAttribute(75, "Model", (object)ViewModel);
            filterBuilder.AddAttribute(76, "ChildContent", (RenderFragment<EditContext>)(_ => inputBuilder =>
            {
                inputBuilder.OpenComponent<DiscoveryInputText>(77);
                inputBuilder.AddAttribute(78, "UseEditForm", false);
                inputBuilder.AddAttribute(79, "Label", Loc["FolderNamePlaceholder"].Value);
                inputBuilder.AddAttribute(80, "Value", _filterContext.CreateValue<string>(nameof(OnlineBackupHistoryModel.Title), null));
                inputBuilder.AddAttribute(81, "ValueChanged", EventCallback.Factory.Create<string>(this, _filterContext.CreateEventCallback<string, string>(nameof(OnlineBackupHistoryModel.Title), null)));
                inputBuilder.AddAttribute(82, "OnInputCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, value => OnDataGridValueChangedWithFilterContext(filterContext, value, nameof(OnlineBackupHistoryModel.Title))));
                inputBuilder.AddAttribute(83, "OnChangeCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, value => OnDataGridValueChangedWithFilterContext(filterContext, value, nameof(OnlineBackupHistoryModel.Title))));
                inputBuilder.CloseComponent();
            }));
            filterBuilder.CloseComponent();
        }));
        builder.AddAttribute(84, "Template", (RenderFragment<OnlineBackupHistoryModel>)(item => cellBuilder =>
        {
            cellBuilder.OpenElement(85, "div");
            cellBuilder.AddAttribute(86, "class", "sub-cell");
            cellBuilder.OpenElement(87, "div");
            cellBuilder.AddContent(88, item.CustomName);
            cellBuilder.CloseElement();
            cellBuilder.CloseElement();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(89, "\n                            ");

        // Date column
        Expression<Func<OnlineBackupHistoryModel, object>> dateExpression = model => model.EventDateTimeUtc;
        builder.OpenComponent<DataGridColumn<OnlineBackupHistoryModel>>(90);
        builder.AddAttribute(91, "Name", Loc["DateHeader"].Value);
        builder.AddAttribute(92, "IsOrderable", true);
        builder.AddAttribute(93, "IsFilterable", true);
        // Uses a Between condition and is the only column marked IsDefaultSort.
        builder.AddAttribute(94, "FilterCondition", (GridCondition?)GridCondition.Between);
        builder.AddAttribute(95, "PropertyExpression", dateExpression);
        builder.AddAttribute(96, "Width", "9rem");
        builder.AddAttribute(97, "DefaultSortDirection", SortDirection.Descending);
        builder.AddAttribute(98, "IsDefaultSort", true);
        builder.AddAttribute(99, "Filter", (RenderFragment<DataGridColumn<OnlineBackupHistoryModel>>)(filterContext => filterBuilder =>
        {
            filterBuilder.OpenComponent<EditForm>(100);
            filterBuilder.AddAttribute(101, "Model", (object)ViewModel);
            filterBuilder.AddAttribute(102, "ChildContent", (RenderFragment<EditContext>)(_ => inputBuilder =>
            {
                inputBuilder.OpenComponent<DiscoveryInputCalendar>(103);
                inputBuilder.AddAttribute(104, "Label", Loc["DatePlaceholder"].Value);
                inputBuilder.AddAttribute(105, "UseEditForm", true);
                // RangeChanged passes the DateTime[] as the rule value. From/To are bound to the
                // context keys that GetFields reads as the real bounds.
                inputBuilder.AddAttribute(106, "RangeChanged", EventCallback.Factory.Create<DateTime[]>(this, range => OnDataGridValueChanged(filterContext, new ChangeEventArgs { Value = range })));
                inputBuilder.AddAttribute(107, "From", _filterContext.CreateValue<DateTime>(nameof(OnlineBackupHistoryFilter.FilterStartDateTimeLocal), null));
                inputBuilder.AddAttribute(108, "FromChanged", EventCallback.Factory.Create<DateTime>(this, _filterContext.CreateEventCallback<DateTime, DateTime>(nameof(OnlineBackupHistoryFilter.FilterStartDateTimeLocal), null)));
                inputBuilder.AddAttribute(109, "To", _filterContext.CreateValue<DateTime>(nameof(OnlineBackupHistoryFilter.FilterEndDateTimeLocal), null));
                inputBuilder.AddAttribute(110, "ToChanged", EventCallback.Factory.Create<DateTime>(this, _filterContext.CreateEventCallback<DateTime, DateTime>(nameof(OnlineBackupHistoryFilter.FilterEndDateTimeLocal), null)));
                inputBuilder.CloseComponent();
            }));
            filterBuilder.CloseComponent();
        }));
        builder.AddAttribute(111, "Template", (RenderFragment<OnlineBackupHistoryModel>)(item => cellBuilder =>
        {
            // The UTC time is converted to local time and shown as a short date and a short time
            // in the current culture.
            var eventDateTimeLocal = item.EventDateTimeUtc.ToLocalTime();
            cellBuilder.OpenElement(112, "div");
            cellBuilder.AddAttribute(113, "class", "sub-cell");
            cellBuilder.OpenElement(114, "div");
            cellBuilder.AddContent(115, eventDateTimeLocal.ToString("d"));
            cellBuilder.CloseElement();
            cellBuilder.AddMarkupContent(116, "\n                                        ");
            cellBuilder.OpenElement(117, "div");
            cellBuilder.AddAttribute(118, "class", "second-row");
            cellBuilder.AddContent(119, eventDateTimeLocal.ToString("t"));
            cellBuilder.CloseElement();
            cellBuilder.CloseElement();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(120, "\n                            ");

        // Event column
        Expression<Func<OnlineBackupHistoryModel, object>> backupEventExpression = model => model.BackupEvent;
        builder.OpenComponent<DataGridColumn<OnlineBackupHistoryModel>>(121);
        builder.AddAttribute(122, "Name", Loc["EventHeader"].Value);
        builder.AddAttribute(123, "IsFilterable", true);
        builder.AddAttribute(124, "IsOrderable", true);
        // No FilterCondition is set for this column. The picker's context key is
        // "BackupEventAsString", while the rule is keyed by the column's property.
        builder.AddAttribute(125, "PropertyExpression", backupEventExpression);
        builder.AddAttribute(126, "Filter", (RenderFragment<DataGridColumn<OnlineBackupHistoryModel>>)(filterContext => filterBuilder =>
        {
            filterBuilder.OpenComponent<DiscoveryInputSelect>(127);
            filterBuilder.AddAttribute(128, "placeholder", Loc["EventPlaceHolder"].Value);
            filterBuilder.AddAttribute(129, "Data", (IReadOnlyDictionary<string, string>)_backupEventDictionary);
            filterBuilder.AddAttribute(130, "Value", _filterContext.CreateValue<string>("BackupEventAsString", null));
            filterBuilder.AddAttribute(131, "ValueChanged", EventCallback.Factory.Create<string>(this, _filterContext.CreateEventCallback<string, string>("BackupEventAsString", null)));
            filterBuilder.AddAttribute(132, "OnChange", EventCallback.Factory.Create<ChangeEventArgs>(this, value => OnDataGridValueChangedWithFilterContext(filterContext, value, "BackupEventAsString")));
            filterBuilder.AddAttribute(133, "focusClass", "list-selected-focus");
            filterBuilder.CloseComponent();
        }));
        builder.AddAttribute(134, "Template", (RenderFragment<OnlineBackupHistoryModel>)(item => cellBuilder =>
        {
            cellBuilder.OpenElement(135, "div");
            cellBuilder.AddAttribute(136, "class", "sub-cell");
            // The enum value is displayed translated through StringHelper.TranslateEnum.
            cellBuilder.AddContent(137, StringHelper.TranslateEnum(this, item.BackupEvent, null));
            cellBuilder.CloseElement();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(138, "\n                            ");

        // Action column
        builder.OpenComponent<DataGridColumn<OnlineBackupHistoryModel>>(139);
        // The action column's filter slot holds the reset-filter button with a tooltip, not an
        // input.
        builder.AddAttribute(140, "DisabledDefaultTooltip", true);
        builder.AddAttribute(141, "Name", Loc["ActionHeader"].Value);
        builder.AddAttribute(142, "IsOrderable", false);
        builder.AddAttribute(143, "IsFilterable", true);
        builder.AddAttribute(144, "Width", DatagridHelper.ActionColumnWidth(-1));
        builder.AddAttribute(145, "Filter", (RenderFragment<DataGridColumn<OnlineBackupHistoryModel>>)(_ => filterBuilder =>
        {
            filterBuilder.OpenComponent<Privivan.Blazor.Components.Tooltip>(146);
            filterBuilder.AddAttribute(147, "ContainerId", DataGridId);
            filterBuilder.AddAttribute(148, "TooltipAnchor", (RenderFragment<bool>)(_ => anchorBuilder =>
            {
                anchorBuilder.OpenElement(149, "button");
                // Disabled whenever the filter context has nothing to reset.
                anchorBuilder.AddAttribute(150, "disabled", FilterDisabled);
                anchorBuilder.AddAttribute(151, "class", CancelFilterClass);
                anchorBuilder.AddAttribute(152, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetFilter));
                anchorBuilder.AddContent(153, IconsManager.GetSvg(Icons.FilterOff));
                anchorBuilder.CloseElement();
            }));
            filterBuilder.AddAttribute(154, "TooltipContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.AddContent(155, Loc["ResetFilter"].Value);
            }));
            filterBuilder.CloseComponent();
        }));
        builder.AddAttribute(156, "Template", (RenderFragment<OnlineBackupHistoryModel>)(item => cellBuilder =>
        {
            cellBuilder.OpenElement(157, "div");
            cellBuilder.AddAttribute(158, "class", "grid-btns");
            // The element is keyed by the item's hash code, which ties its identity to that item
            // across re-renders.
            cellBuilder.SetKey(item.GetHashCode());
            cellBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    #endregion
}
