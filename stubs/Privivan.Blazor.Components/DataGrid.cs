// Replaces the maker's UI kit: a data grid with sorting, filtering, paging, selection and detail rows.
using System.ComponentModel;
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Privivan.Common.Paginate;

namespace Privivan.Blazor.Components;

/// <summary>
/// A table of the columns declared in ColumnsTemplate. With a RemoteDataProvider the grid asks it
/// for every page, sort and filter change and shows the page it returns; otherwise it filters,
/// sorts and pages Data in memory (through the paginate query of Privivan.Common). Data then reads
/// the shown page (remote) or all the items (local).
/// </summary>
[CascadingTypeParameter(nameof(TItem))]
public class DataGrid<TItem> : ComponentBase, IDisposable
{
    private static readonly DataGridOptions DefaultOptions = new();

    private readonly List<DataGridColumn<TItem>> _columns = new();
    private readonly List<DataGridFilterRule<TItem>> _rules = new();
    private readonly HashSet<TItem> _expanded = new();
    private List<TItem> _items = new();
    private int _totalItems;
    private int _page = 1;
    private int? _pageSize;
    private DataGridColumn<TItem>? _sortColumn;
    private SortDirection _sortDirection = SortDirection.None;
    private string? _searchText;
    private bool _loading;
    private bool _overlay;
    private bool _rendered;
    private int _lockCount;
    private CancellationTokenSource? _loadCts;
    private CancellationTokenSource? _filterDelayCts;
    private Timer? _refreshTimer;

    [Parameter] public DataGridRemoteDataProvider<TItem>? RemoteDataProvider { get; set; }
    [Parameter] public IEnumerable<TItem>? Data { get; set; }
    [Parameter] public Func<TItem, IEnumerable<TItem>>? DataDetail { get; set; }
    [Parameter] public DataGridOptions? Options { get; set; }
    [Parameter] public string? IdDatagrid { get; set; }
    [Parameter] public EventCallback<IEnumerable<TItem>> SelectionChanged { get; set; }
    [Parameter] public EventCallback<int> OnPageChanged { get; set; }
    [Parameter] public Func<TItem, bool>? DisableRowPredicate { get; set; }
    [Parameter] public Func<bool>? AutoRefreshPredicate { get; set; }
    [Parameter] public RenderFragment? ColumnsTemplate { get; set; }
    [Parameter] public RenderFragment? HeaderTemplate { get; set; }
    [Parameter] public RenderFragment? EmptyListTemplate { get; set; }
    [Parameter] public RenderFragment? OverlayTemplate { get; set; }
    [Parameter] public RenderFragment? SearchBarTemplate { get; set; }
    [Parameter] public RenderFragment? FilterButtonTemplate { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    /// <summary>The rows the user checked (or clicked, unless DisableRowSelection).</summary>
    public List<TItem> SelectedRows { get; } = new();

    /// <summary>The current page size.</summary>
    public int ItemsPerPage => _pageSize ?? (GridOptions.ItemsPerPage?.FirstOrDefault() is > 0 and var size ? size : 10);

    /// <summary>One rule per column that got a filter value.</summary>
    public IEnumerable<DataGridFilterRule<TItem>> FilterRules => _rules;

    internal DataGridOptions GridOptions => Options ?? DefaultOptions;

    internal IReadOnlyList<DataGridColumn<TItem>> Columns => _columns;

    internal bool AllSelected => _items.Count > 0 && _items.Where(i => !IsDisabled(i)).All(SelectedRows.Contains);

    private int LastPage => Math.Max(1, (int)Math.Ceiling(_totalItems / (double)ItemsPerPage));

    /// <summary>Loads the current page again.</summary>
    public async Task LoadData()
    {
        if (_lockCount > 0)
        {
            return;
        }

        _loadCts?.Cancel();
        var cts = _loadCts = new CancellationTokenSource();
        var skip = (_page - 1) * ItemsPerPage;
        if (RemoteDataProvider is not null)
        {
            _loading = true;
            StateHasChanged();
            DataGridRemotePageResult<TItem> result;
            try
            {
                var filters = ActiveRules().GroupBy(r => r.PropertyName)
                    .ToDictionary(g => g.Key, g => new DataGridRemoteFilter(g.Last().Condition, g.Last().Value));
                result = await RemoteDataProvider(skip, ItemsPerPage, filters, _sortColumn?.PropertyName ?? "",
                    _sortColumn is null || _sortDirection == SortDirection.None ? null : _sortDirection, cts.Token);
            }
            catch (OperationCanceledException) when (cts.IsCancellationRequested)
            {
                return;
            }
            finally
            {
                if (_loadCts == cts)
                {
                    _loading = false;
                }
            }

            if (cts.IsCancellationRequested)
            {
                return;
            }

            _totalItems = result.TotalItems;
            _items = Search(result.Items).ToList();
            Data = _items;
        }
        else
        {
            ApplyLocalData();
        }

        if (_items.Count == 0 && _page > 1 && _totalItems > 0)
        {
            _page = LastPage;
            await LoadData();
            return;
        }

        AfterLoad();
        StateHasChanged();
    }

    /// <summary>Goes back to the first page and loads it with the current filters.</summary>
    public async Task UpdateFilterAsync()
    {
        _page = 1;
        await LoadData();
    }

    /// <summary>
    /// Sets the filter value of a column (blank or null removes the filter), then reloads from the
    /// first page, after Options.RemoteFilteringMillisecondTimeout if set.
    /// </summary>
    public async Task HandleFilterRuleValueChangedAsync(DataGridColumn<TItem> column, ChangeEventArgs? args)
    {
        if (column is null)
        {
            return;
        }

        var rule = _rules.FirstOrDefault(r => r.Column == column);
        if (rule is null)
        {
            rule = new DataGridFilterRule<TItem>(column);
            _rules.Add(rule);
        }

        var value = ConvertFilterValue(args?.Value, column);
        rule.Value = value;
        rule.Condition = column.FilterCondition
            ?? (value is Array ? Condition.Between : column.DataType == typeof(string) || column.DataType == typeof(object) ? Condition.Contains : Condition.Equal);

        _filterDelayCts?.Cancel();
        var delay = GridOptions.RemoteFilteringMillisecondTimeout;
        if (delay > 0)
        {
            var cts = _filterDelayCts = new CancellationTokenSource();
            try
            {
                await Task.Delay(delay, cts.Token);
            }
            catch (OperationCanceledException)
            {
                return;
            }
        }

        await UpdateFilterAsync();
    }

    /// <summary>Sorts on the column: ascending (or its DefaultSortDirection) first, then flips at each call.</summary>
    public async Task Sort(DataGridColumn<TItem> column)
    {
        if (_sortColumn == column && _sortDirection != SortDirection.None)
        {
            _sortDirection = _sortDirection == SortDirection.Ascending ? SortDirection.Descending : SortDirection.Ascending;
        }
        else
        {
            _sortColumn = column;
            _sortDirection = column.DefaultSortDirection == SortDirection.None ? SortDirection.Ascending : column.DefaultSortDirection;
        }

        await LoadData();
    }

    /// <summary>Shows the page size chosen and goes back to the first page.</summary>
    public async Task ItemsPerPageChanged(int itemsPerPage)
    {
        _pageSize = itemsPerPage > 0 ? itemsPerPage : null;
        _page = 1;
        await LoadData();
    }

    public async Task GoToPage(int page)
    {
        page = Math.Clamp(page, 1, LastPage);
        if (page == _page)
        {
            return;
        }

        _page = page;
        await LoadData();
        await OnPageChanged.InvokeAsync(page);
    }

    /// <summary>The page (from 1) on which the item shows with the current filters and sort, -1 if it shows on none.</summary>
    public int FindItemPageNumber(TItem item)
    {
        if (RemoteDataProvider is not null)
        {
            return _items.Contains(item) ? _page : -1;
        }

        var all = LocalQuery(0, 0).Apply(Search(Data ?? Enumerable.Empty<TItem>())).Datas.ToList();
        var index = all.IndexOf(item);
        return index < 0 ? -1 : index / ItemsPerPage + 1;
    }

    /// <summary>Keeps the rows whose shown text contains the text (all rows when it is blank).</summary>
    public async Task Search(string? text)
    {
        _searchText = text;
        await UpdateFilterAsync();
    }

    /// <summary>Shows the data again: local data is filtered and paged anew, remote data reloaded.</summary>
    public void Refresh()
    {
        if (RemoteDataProvider is not null)
        {
            _ = InvokeAsync(LoadData);
            return;
        }

        ApplyLocalData();
        AfterLoad();
        _ = InvokeAsync(StateHasChanged);
    }

    public void ShowOverlay()
    {
        _overlay = true;
        _ = InvokeAsync(StateHasChanged);
    }

    public void HideOverlay()
    {
        _overlay = false;
        _ = InvokeAsync(StateHasChanged);
    }

    /// <summary>Until as many UnlockRefresh calls, loads are skipped (to change several filters with one load).</summary>
    public void LockRefresh() => _lockCount++;

    public void UnlockRefresh() => _lockCount = Math.Max(0, _lockCount - 1);

    internal void AddColumn(DataGridColumn<TItem> column)
    {
        _columns.Add(column);
        if (column.IsDefaultSort && _sortColumn is null)
        {
            _sortColumn = column;
            _sortDirection = column.DefaultSortDirection == SortDirection.None ? SortDirection.Ascending : column.DefaultSortDirection;
        }

        _ = InvokeAsync(StateHasChanged);
    }

    internal void RemoveColumn(DataGridColumn<TItem> column)
    {
        _columns.Remove(column);
        _rules.RemoveAll(r => r.Column == column);
        if (_sortColumn == column)
        {
            _sortColumn = null;
        }

        _ = InvokeAsync(StateHasChanged);
    }

    internal SortDirection SortDirectionOf(DataGridColumn<TItem> column) => _sortColumn == column ? _sortDirection : SortDirection.None;

    internal bool IsExpanded(TItem item) => _expanded.Contains(item);

    internal void ToggleDetail(TItem item)
    {
        if (!_expanded.Remove(item))
        {
            _expanded.Add(item);
        }

        StateHasChanged();
    }

    internal async Task ToggleAllAsync()
    {
        var enabled = _items.Where(i => !IsDisabled(i)).ToList();
        if (AllSelected)
        {
            SelectedRows.RemoveAll(enabled.Contains);
        }
        else
        {
            SelectedRows.AddRange(enabled.Where(i => !SelectedRows.Contains(i)));
        }

        await SelectionChanged.InvokeAsync(SelectedRows.ToList());
    }

    protected override void OnParametersSet()
    {
        if (RemoteDataProvider is null && _rendered)
        {
            ApplyLocalData();
            AfterLoad();
        }

        if (GridOptions.AllowAutoRefresh && AutoRefreshPredicate is not null && _refreshTimer is null)
        {
            var period = TimeSpan.FromSeconds(Math.Max(1, GridOptions.RefreshElapsedTime));
            _refreshTimer = new Timer(_ => InvokeAsync(AutoRefreshAsync), null, period, period);
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            _rendered = true;
            await LoadData();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var options = GridOptions;
        builder.OpenElement(0, "div");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "class", Css.Join("datagrid", AdditionalAttributes,
            options.IsExtended ? "extended" : null, options.ExtendedRows ? "extended-rows" : null, _loading ? "loading" : null));
        if (IdDatagrid is not null)
        {
            builder.AddAttribute(3, "data-datagrid-id", IdDatagrid);
        }

        builder.OpenComponent<CascadingValue<DataGrid<TItem>>>(4);
        builder.AddAttribute(5, "Value", this);
        builder.AddAttribute(6, "IsFixed", true);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<CascadingValue<DataGridOptions>>(0);
            content.AddAttribute(1, "Value", options);
            content.AddAttribute(2, "ChildContent", (RenderFragment)BuildContent);
            content.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildContent(RenderTreeBuilder builder)
    {
        var options = GridOptions;
        builder.AddContent(0, ColumnsTemplate);

        if (options.ShowSearchBar)
        {
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "datagrid-search-bar");
            builder.AddContent(3, SearchBarTemplate);
            builder.AddContent(4, FilterButtonTemplate);
            builder.CloseElement();
        }

        if (!options.HidePageEntries)
        {
            builder.OpenComponent<DataGridPageEntries>(5);
            builder.AddAttribute(6, "ItemsPerPage", options.ItemsPerPage);
            builder.AddAttribute(7, "ItemsCount", _totalItems);
            builder.AddAttribute(8, "ItemsPerPageChanged", EventCallback.Factory.Create<int>(this, ItemsPerPageChanged));
            builder.CloseComponent();
        }

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "datagrid-table-container");
        builder.OpenElement(11, "table");
        builder.AddAttribute(12, "class", "datagrid-table");
        if (options.ShowHeader)
        {
            builder.OpenElement(13, "thead");
            builder.AddMultipleAttributes(14, options.HeaderAdditionalAttibutes);
            if (HeaderTemplate is not null)
            {
                builder.AddContent(15, HeaderTemplate);
            }
            else
            {
                builder.OpenComponent<DataGridHeader<TItem>>(16);
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        builder.OpenElement(17, "tbody");
        if (_items.Count == 0 && !_loading)
        {
            builder.OpenElement(18, "tr");
            builder.AddAttribute(19, "class", "datagrid-empty");
            builder.OpenElement(20, "td");
            builder.AddAttribute(21, "colspan", Math.Max(1, _columns.Count + (options.ShowSelectBoxes ? 1 : 0)));
            builder.AddContent(22, EmptyListTemplate);
            builder.CloseElement();
            builder.CloseElement();
        }

        var index = 0;
        foreach (var item in _items)
        {
            var rowIndex = index++;
            builder.OpenComponent<CascadingValue<DataGridRow<TItem>>>(23);
            builder.AddAttribute(24, "Value", new DataGridRow<TItem>(this, item));
            builder.AddAttribute(25, "ChildContent", (RenderFragment)(row => BuildRow(row, item, rowIndex, false)));
            builder.CloseComponent();
            if (DataDetail is not null && _expanded.Contains(item))
            {
                foreach (var detail in DataDetail(item) ?? Enumerable.Empty<TItem>())
                {
                    builder.OpenRegion(26);
                    BuildRow(builder, detail, rowIndex, true);
                    builder.CloseRegion();
                }
            }
        }

        builder.CloseElement();
        builder.CloseElement();

        if (_overlay || (_loading && (options.ShowLoader || options.ShowLoaderOnRemoteLoading)))
        {
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "datagrid-overlay");
            builder.AddContent(29, OverlayTemplate);
            builder.CloseElement();
        }

        builder.CloseElement();

        if (!options.HidePagination && _totalItems > ItemsPerPage)
        {
            builder.OpenComponent<DataGridPagination>(30);
            builder.AddAttribute(31, "ItemsCount", _totalItems);
            builder.AddAttribute(32, "ItemsPerPage", ItemsPerPage);
            builder.AddAttribute(33, "CurrentPage", _page);
            builder.AddAttribute(34, "MaxPaginationElement", options.MaxPaginationElement);
            builder.AddAttribute(35, "PageChanged", EventCallback.Factory.Create<int>(this, GoToPage));
            builder.CloseComponent();
        }
    }

    private void BuildRow(RenderTreeBuilder builder, TItem item, int index, bool isDetail)
    {
        var disabled = IsDisabled(item);
        var selected = !isDetail && SelectedRows.Contains(item);
        builder.OpenElement(0, "tr");
        builder.AddAttribute(1, "class", string.Join(' ', new[]
        {
            isDetail ? "datagrid-detail-row" : "datagrid-row", index % 2 == 0 ? "even" : "odd",
            selected ? "selected" : "", disabled ? "disabled" : "", !isDetail && IsExpanded(item) ? "expanded" : "",
        }.Where(c => c.Length > 0)));
        if (!isDetail && GridOptions.ShowSelectBoxes && !GridOptions.DisableRowSelection && !disabled)
        {
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleSelectionAsync(item)));
        }

        if (GridOptions.ShowSelectBoxes)
        {
            builder.OpenElement(3, "td");
            builder.AddAttribute(4, "class", "datagrid-select");
            if (!isDetail)
            {
                builder.OpenElement(5, "input");
                builder.AddAttribute(6, "type", "checkbox");
                builder.AddAttribute(7, "checked", selected);
                builder.AddAttribute(8, "disabled", disabled);
                builder.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => ToggleSelectionAsync(item)));
                builder.AddEventStopPropagationAttribute(10, "onclick", true);
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        foreach (var column in _columns)
        {
            builder.OpenElement(11, "td");
            builder.AddAttribute(12, "class", $"datagrid-cell text-{Css.Of(column.TextAlignment)}");
            if (!string.IsNullOrEmpty(column.Width))
            {
                builder.AddAttribute(13, "style", $"width: {column.Width}");
            }

            var value = column.GetValue(item);
            if (!column.DisabledDefaultTooltip && column.TooltipTextContent is null && value is not null)
            {
                builder.AddAttribute(14, "title", Format(value));
            }

            if (column.TooltipTextContent is not null && !column.DisabledDefaultTooltip)
            {
                builder.OpenComponent<Tooltip>(15);
                builder.AddAttribute(16, "TooltipAnchor", (RenderFragment<bool>)(_ => cell => BuildCell(cell, column, item, value)));
                builder.AddAttribute(17, "TooltipContent", column.TooltipTextContent(item));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenRegion(18);
                BuildCell(builder, column, item, value);
                builder.CloseRegion();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private static void BuildCell(RenderTreeBuilder builder, DataGridColumn<TItem> column, TItem item, object? value)
    {
        if (column.Template is not null)
        {
            builder.AddContent(0, column.Template(item));
        }
        else
        {
            builder.AddContent(1, Format(value));
        }
    }

    private static string Format(object? value) => value switch
    {
        null => "",
        DateTime date => date.TimeOfDay == TimeSpan.Zero ? date.ToString("d", CultureInfo.CurrentCulture) : date.ToString("g", CultureInfo.CurrentCulture),
        IFormattable formattable => formattable.ToString(null, CultureInfo.CurrentCulture),
        _ => value.ToString() ?? "",
    };

    private bool IsDisabled(TItem item) => DisableRowPredicate?.Invoke(item) == true;

    private async Task ToggleSelectionAsync(TItem item)
    {
        if (IsDisabled(item))
        {
            return;
        }

        if (!SelectedRows.Remove(item))
        {
            SelectedRows.Add(item);
        }

        await SelectionChanged.InvokeAsync(SelectedRows.ToList());
    }

    private IEnumerable<DataGridFilterRule<TItem>> ActiveRules() => _rules.Where(r => r.IsActive && r.PropertyName.Length > 0);

    private PaginateQuery LocalQuery(int skip, int take)
    {
        var sorts = new List<SortParameter>();
        if (_sortColumn is { PropertyName.Length: > 0 } && _sortDirection != SortDirection.None)
        {
            sorts.Add(new SortParameter(_sortColumn.PropertyName,
                _sortDirection == SortDirection.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending));
        }

        var fields = ActiveRules()
            .Select(r => new Field(r.PropertyName, (Privivan.Common.Paginate.Condition)(int)r.Condition, r.Value))
            .ToList();
        return new PaginateQuery(skip, take, sorts, fields);
    }

    private void ApplyLocalData()
    {
        var response = LocalQuery((_page - 1) * ItemsPerPage, ItemsPerPage).Apply(Search(Data ?? Enumerable.Empty<TItem>()));
        _items = response.Datas.ToList();
        _totalItems = response.TotalItems;
    }

    private IEnumerable<TItem> Search(IEnumerable<TItem> items)
    {
        if (string.IsNullOrWhiteSpace(_searchText))
        {
            return items;
        }

        var text = _searchText.Trim();
        return items.Where(item => _columns.Any(c => Format(c.GetValue(item)).Contains(text, StringComparison.CurrentCultureIgnoreCase)));
    }

    private void AfterLoad()
    {
        _expanded.Clear();
        if (DataDetail is not null && GridOptions.DetailDefaultVisible)
        {
            foreach (var item in _items.Where(i => DataDetail(i)?.Any() == true))
            {
                _expanded.Add(item);
            }
        }

        var known = RemoteDataProvider is null ? (Data ?? Enumerable.Empty<TItem>()).ToHashSet() : _items.ToHashSet();
        if (SelectedRows.RemoveAll(r => !known.Contains(r)) > 0)
        {
            _ = SelectionChanged.InvokeAsync(SelectedRows.ToList());
        }
    }

    private async Task AutoRefreshAsync()
    {
        if (!_loading && AutoRefreshPredicate?.Invoke() == true)
        {
            await LoadData();
        }
    }

    private static object? ConvertFilterValue(object? value, DataGridColumn<TItem> column)
    {
        if (value is not string text)
        {
            return value;
        }

        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }

        var type = Nullable.GetUnderlyingType(column.DataType) ?? column.DataType;
        if (type.IsEnum)
        {
            return Enum.TryParse(type, text, true, out var member) ? member : text;
        }

        if (type == typeof(DateTime))
        {
            var formats = column.FilterFormats?.ToArray();
            return formats is { Length: > 0 } && DateTime.TryParseExact(text, formats, CultureInfo.CurrentCulture, DateTimeStyles.None, out var exact)
                ? exact
                : DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out var date) ? date : text;
        }

        if (type == typeof(bool))
        {
            return bool.TryParse(text, out var flag) ? flag : text;
        }

        if (type.IsPrimitive || type == typeof(decimal))
        {
            try
            {
                return Convert.ChangeType(text.Replace(',', '.'), type, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException or OverflowException)
            {
                return text;
            }
        }

        return text;
    }

    public void Dispose()
    {
        _refreshTimer?.Dispose();
        _loadCts?.Cancel();
        _filterDelayCts?.Cancel();
    }
}

/// <summary>The row a cell belongs to, cascaded to the components of its cells.</summary>
public class DataGridRow<TItem>
{
    public DataGridRow(DataGrid<TItem> grid, TItem item)
    {
        Grid = grid;
        Item = item;
    }

    public DataGrid<TItem> Grid { get; }

    public TItem Item { get; }
}
