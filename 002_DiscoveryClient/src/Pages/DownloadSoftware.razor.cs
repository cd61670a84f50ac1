/*
 * Shows a paged, filterable list of SoftwareModel items fetched from DowloadSoftwaresService, with
 * shortname and Millesim select boxes on non-mobile layouts. On initialization it sets the page
 * titles and checks the "RvdOrExpertPolicy" policy, redirecting to the unauthorized page on
 * failure; otherwise it loads a first page and the select option lists. Later pages come through
 * RemoteDataAsync, which merges the grid's column filters, the sort and AdditionnalFields (filled
 * by the two select handlers) into one PaginateQuery. _grid is captured while rendering and handed
 * to _filterContext after the first render, and LockGrid makes the select handlers skip their work
 * while ResetFilterAsync runs.
 */
#region

using ZalnoMex.Blazor.MVVM;
using System.ComponentModel;
using System.Linq.Expressions;
using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Helpers;
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.Helpers;
using Privivan.Common.Paginate;
using Discovery.Client.Components.Filter;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web.Extensions.Head;
using Microsoft.JSInterop;

#endregion

namespace Discovery.Client.Pages;

[Route("/telechargements-logiciels")]
public partial class DownloadSoftware : ComponentBase, IWithBreadcrumbPage, IDisposable
{
    [Inject] private IStringLocalizer<DownloadSoftware> Loc { get; set; } = default!;
    [Inject] private IMediaQueriesService MediaQueriesService { get; set; } = default!;
    [Inject] private IDowloadSoftwaresService DowloadSoftwaresService { get; set; } = default!;
    [Inject] private IAuthorizationService AuthorizationService { get; set; } = default!;
    [Inject] private NavigationManager NavigationManager { get; set; } = default!;
    [Inject] private IJSRuntime JSRuntime { get; set; } = default!;
    [Inject] public INavigationService NavigationService { get; set; } = default!;

    /// <summary>
    /// Cascaded authentication state, awaited by ApplyPolicy to get the current user.
    /// </summary>
    [CascadingParameter] private Task<AuthenticationState> authenticationStateTask { get; set; } = default!;

    /// <summary>
    /// Passed to the grid as both its "id" and its "IdDatagrid" parameter.
    /// </summary>
    private const string DataGridId = "download-software-data-grid";

    private MediaQueries MediaQueries = default!;
    private DataGrid<SoftwareModel> _grid = default!;
    /// <summary>
    /// Holds column filter values written by UpdateFilterContext; its DataGrid is only set in
    /// OnAfterRender, so ResetDataGridAsync relies on the first render having happened.
    /// </summary>
    private readonly FilterContext<SoftwareModel> _filterContext = new();
    /// <summary>
    /// Latest page response; its TotalItems feeds the page-entries ItemsCount and the pagination
    /// size options.
    /// </summary>
    private PaginatedResponse<SoftwareModel> _softwares = new();
    /// <summary>
    /// Recomputed from the total item count after every non-null remote load.
    /// </summary>
    private int[] _paginationIntValues = DatagridHelper.PaginationStartValues;
    private int ItemsPerPage = DatagridHelper.PaginationStartValues[0];
    private ICollection<int> Millesim = new List<int>();
    private Dictionary<string, string> ShortnameDictionnary = new();
    private string? YearSelected;
    private string? ShortnameSelected;
    /// <summary>
    /// Filters chosen in the select boxes, appended after the grid's own column filters; each
    /// handler removes its property's entry before adding, so there is at most one Millesim and one
    /// Shortname field.
    /// </summary>
    private List<Field> AdditionnalFields = new();
    private bool LockGrid;
    /// <summary>
    /// Set when a filter value changes and cleared once RemoteDataAsync has applied a non-null
    /// response; while it is true the empty-list template renders nothing instead of the "NoResult"
    /// message.
    /// </summary>
    private bool OnSearchingDatas;
    /// <summary>
    /// Filtering is remote, so every filter change goes through RemoteDataAsync, with
    /// RemoteFilteringMillisecondTimeout set to 300.
    /// </summary>
    private readonly DataGridOptions _options = new()
    {
        ItemsPerPage = DatagridHelper.PaginationStartValues,
        InlineFilters = true,
        RemoteFiltering = true,
        RemoteFilteringMillisecondTimeout = 300,
        HidePageEntries = true,
        ShowSearchBar = false,
        ShowHeader = true
    };

    /// <summary>
    /// Rebuilt on every access: the empty key maps to Loc["All"], then each Millesim value maps its
    /// string to itself, e.g. Millesim {7, 8} gives {"": All, "7": "7", "8": "8"}; a repeated value
    /// in Millesim makes ToDictionary throw.
    /// </summary>
    Dictionary<string, string> yearsDictionary =>
        new Dictionary<string, string>
            {
                { string.Empty, Loc["All"] }
            }
            .Concat(Millesim.ToDictionary(year => year.ToString(),
                year => year.ToString()))
            .ToDictionary(kv => kv.Key, kv => kv.Value);

    /// <summary>
    /// Keys are bool.ToString() results, "False" for software and "True" for addons, with the empty
    /// key meaning all.
    /// </summary>
    Dictionary<string, string> TypeDictionary =>
        new()
        {
            { string.Empty, Loc["All"] },
            { false.ToString(), Loc["Software"] },
            { true.ToString(), Loc["Addon"] }
        };

    /// <summary>
    /// Technology codes keyed by themselves and shown through their localized labels, plus an empty
    /// key for all.
    /// </summary>
    Dictionary<string, string> TechnologieDictionary =>
        new()
        {
            { string.Empty, Loc["All"] },
            { "CPP", Loc["CPP"] },
            { "NET", Loc["NET"] },
            { "DEL", Loc["DEL"] },
            { "AUT", Loc["AUT"] }
        };

    int currentYear => DateTime.Now.Year;

    /// <summary>
    /// Keeps the size for GetSoftwaresAsync and forwards it to the grid when the grid reference has
    /// been captured.
    /// </summary>
    void ItemsPerPageChanged(int itemCount)
    {
        ItemsPerPage = itemCount;
        _grid?.ItemsPerPageChanged(itemCount);
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // setup view
        MediaQueries = MediaQueriesService.GetMediaQueries();
        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;

        // Cleared first so no value set by another page stays in the shared view bag.
        ViewBag.Clear();

        ViewBag.Set("Title", Loc["Title"].ToString());
        ViewBag.Set("SubTitle", Loc["SubTitle"].ToString());
        ViewBag.Set("TitleClass", "title-dark");
        ViewBag.Set("ContentAdditionalClass", "without-background");

        // Called after all the sets so the layout picks up the new titles and classes together.
        ViewBag.Refresh();
    }

    /// <summary>
    /// The policy check comes first; when it fails the method navigates away and returns before any
    /// software data, breadcrumb or option list is loaded.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        if (!await ApplyPolicy("RvdOrExpertPolicy"))
        {
            await NavigationService.NavigateTo(PageUrls.Unauthorized);
            return;
        }

        await GetSoftwaresAsync();
        await ((IWithBreadcrumbPage)this).SetupBreadcrumb();

        // The option lists are loaded after the first page, so the select boxes show only their
        // placeholders until these calls finish.
        Millesim = await DowloadSoftwaresService.getMillesims();

        var availableShortname = await DowloadSoftwaresService.GetShortnames();

        // The "All" entry with an empty key goes first, then each shortname maps to itself; a
        // shortname repeated in the service result, or an empty one colliding with the "All" key,
        // makes ToDictionary throw.
        IEnumerable<KeyValuePair<string, string>> shortnameMapping = new[]
            {
                new KeyValuePair<string, string>(string.Empty, Loc["All"])
            }
            .Concat(availableShortname.ToDictionary(e => e, e => e));

        ShortnameDictionnary = shortnameMapping.ToDictionary(e => e.Key, e => e.Value);
    }

    /// <summary>
    /// _grid is only assigned by the reference capture during rendering, so it can be handed to the
    /// filter context only once the first render has finished.
    /// </summary>
    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        if (firstRender) _filterContext.DataGrid = _grid;
    }

    /// <summary>
    /// Re-renders so BuildRenderTree can switch between the grid and the mobile information
    /// component when IsMobile changes.
    /// </summary>
    void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
    {
        MediaQueries = mediaQueries;
        StateHasChanged();
    }

    /// <summary>
    /// Removes the handler added in OnInitialized so the service no longer calls back into this
    /// disposed component.
    /// </summary>
    public void Dispose()
    {
        MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
    }

    /// <summary>
    /// Loads the first page (skip 0, ItemsPerPage items) with no sort and no filters; later pages
    /// come from RemoteDataAsync.
    /// </summary>
    public async Task GetSoftwaresAsync()
    {
        PaginateQuery paginationRequest = new(0, ItemsPerPage, new List<SortParameter>(),
            new List<Field>());

        _softwares =
            await DowloadSoftwaresService.GetDowloadSoftwaresAsync(paginationRequest);

        StateHasChanged();
    }

    /// <summary>
    /// LockGrid stays true while the selections, extra fields and grid filters are cleared, so
    /// select change callbacks fired during the reset do not add fields or trigger extra grid
    /// updates.
    /// </summary>
    public async Task ResetFilterAsync()
    {
        LockGrid = true;

        YearSelected = null;
        ShortnameSelected = null;
        AdditionnalFields.Clear();
        await _filterContext.ResetDataGridAsync();
        await _grid.UpdateFilterAsync();

        LockGrid = false;
    }

    /// <summary>
    /// Replaces any earlier Millesim field with an Equals field; picking "All" passes the empty
    /// key, which is still sent as an Equals field with an empty value.
    /// </summary>
    public async Task GetSoftwaresByMillesimAsync(string millesim)
    {
        if (!LockGrid)
        {
            AdditionnalFields.RemoveAll(f => f.PropertyName.Equals("Millesim"));
            AdditionnalFields.Add(new Field("Millesim", Privivan.Common.Paginate.Condition.Equals, millesim));

            await _grid.UpdateFilterAsync();
            StateHasChanged();
        }
    }

    /// <summary>
    /// Same as the Millesim handler but for the Shortname field; it does nothing while LockGrid is
    /// set.
    /// </summary>
    public async Task GetSoftwaresByShortnameAsync(string shortname)
    {
        if (!LockGrid)
        {
            AdditionnalFields.RemoveAll(f => f.PropertyName.Equals("Shortname"));
            AdditionnalFields.Add(new Field("Shortname", Privivan.Common.Paginate.Condition.Equals, shortname));

            await _grid.UpdateFilterAsync();
            StateHasChanged();
        }
    }

    /// <summary>
    /// Called by the grid for every page, sort or filter change, and turns those into one
    /// PaginateQuery for the service.
    /// </summary>
    async Task<DataGridRemotePageResult<SoftwareModel>> RemoteDataAsync(int skip, int take,
        IReadOnlyDictionary<string, DataGridRemoteFilter> filters, string sortedColumn,
        SortDirection? sortDirection,
        CancellationToken cancellationToken)
    {
        List<SortParameter> sortParameters = new();

        // With no sorted column the list is ordered by SoftwareLabel ascending.
        if (string.IsNullOrEmpty(sortedColumn))
        {
            sortedColumn = nameof(SoftwareModel.SoftwareLabel);
            sortDirection = SortDirection.Ascending;
        }

        // Unless the user sorts on DownloadSoftwareFiltre, DownloadSoftware descending is put
        // first and the chosen column second; e.g. sorting SoftwareLabel ascending gives
        // [DownloadSoftware desc, SoftwareLabel asc].
        if (!sortedColumn.Equals(nameof(SoftwareModel.DownloadSoftwareFiltre)))
            sortParameters.Add(
                new SortParameter(nameof(SoftwareModel.DownloadSoftware),
                    ListSortDirection.Descending));

        // The grid's SortDirection is mapped to ListSortDirection, and any value other than
        // Ascending becomes Descending.
        sortParameters.Add(new SortParameter(ModelPropertyNameToDtoPropertyName(sortedColumn),
            sortDirection == SortDirection.Ascending
                ? ListSortDirection.Ascending
                : ListSortDirection.Descending));

        var fields = new List<Field>();

        // Each grid filter key is translated to its DTO name and its value sent as text with
        // Operator.None.
        foreach (var filter in filters)
            fields.Add(new Field(ModelPropertyNameToDtoPropertyName(filter.Key),
                filter.Value.Condition.ConvertCondition(), filter.Value.Value.ToString(),
                Operator.None));

        // The select-box fields go last, after the column filters.
        fields.AddRange(AdditionnalFields);

        PaginateQuery paginationRequest = new(skip, take, sortParameters, fields);

        var response =
            await DowloadSoftwaresService.GetDowloadSoftwaresAsync(paginationRequest);

        // A null response yields an empty page and leaves _softwares, the pagination options and
        // OnSearchingDatas unchanged.
        if (response == default) return new DataGridRemotePageResult<SoftwareModel>(0, Array.Empty<SoftwareModel>());

        DataGridRemotePageResult<SoftwareModel> remotePageResult =
            new(response.TotalItems, response.Datas);

        _softwares = response;

        _paginationIntValues =
            DatagridHelper.CalculatePaginationIntArray(_softwares.TotalItems);

        StateHasChanged();

        OnSearchingDatas = false;

        return remotePageResult;
    }

    /// <summary>
    /// Maps grid column names to the names the service sorts and filters on; any name not listed
    /// maps to an empty string.
    /// </summary>
    static string ModelPropertyNameToDtoPropertyName(string modelPropertyName)
    {
        return modelPropertyName switch
        {
            nameof(SoftwareModel.SoftwareLabel) => nameof(SoftwareDownloadModel.SoftwareLabel),
            nameof(SoftwareModel.DownloadSoftwareFiltre) => nameof(SoftwareDownloadModel.DownloadSoftware),
            nameof(SoftwareModel.LastDownloadSoftwareFiltre) => nameof(SoftwareDownloadModel.LastDownloadSoftware),
            nameof(SoftwareModel.IsAddonAsString) => nameof(SoftwareDownloadModel.IsAddon),
            nameof(SoftwareModel.Technologie) => nameof(SoftwareDownloadModel.Technologie),
            nameof(SoftwareModel.Shortname) => nameof(SoftwareDownloadModel.Shortname),
            _ => string.Empty
        };
    }

    async Task OnDataGridValueChanged(DataGridColumn<SoftwareModel> filterContext,
        ChangeEventArgs value)
    {
        await Utilities
            .HandleFilterRuleValueChangedAsync(_grid, filterContext,
                value);
    }

    /// <summary>
    /// The filter context is updated before the value is forwarded to the grid, and
    /// OnSearchingDatas is set first so the empty-list message stays hidden until the new data
    /// arrives.
    /// </summary>
    async Task OnDataGridValueChangedWithFilterContext(DataGridColumn<SoftwareModel> filterContext,
        ChangeEventArgs value,
        string propertyName)
    {
        OnSearchingDatas = true;
        UpdateFilterContext(value, propertyName);
        await OnDataGridValueChanged(filterContext, value);
    }

    /// <summary>
    /// Sets the searching flag and forwards to the shared utility without awaiting it, so it
    /// returns before the grid has been updated.
    /// </summary>
    void HandleFilterRuleValueChangedAsync(DataGrid<SoftwareModel> grid,
        DataGridColumn<SoftwareModel> filterContext,
        ChangeEventArgs value)
    {
        OnSearchingDatas = true;
        Utilities.HandleFilterRuleValueChangedAsync(grid, filterContext, value);
    }

    /// <summary>
    /// String values are converted through DatagridHelper.GetValueChangedFromString; every other
    /// value, including null, is stored unchanged under propertyName.
    /// </summary>
    void UpdateFilterContext(ChangeEventArgs value, string propertyName)
    {
        var type = value.Value?.GetType();

        object filterValue;
        if (type != default && type == typeof(string))
            filterValue = DatagridHelper.GetValueChangedFromString(type,
                value.Value as string);
        else
            filterValue = value.Value;

        _filterContext.SetValue(propertyName, filterValue);
    }

    /// <summary>
    /// Awaits the cascaded authentication state and evaluates the named policy for its user; only
    /// the Succeeded flag is returned.
    /// </summary>
    async Task<bool> ApplyPolicy(string policyName)
    {
        var authState = await authenticationStateTask;
        var user = authState.User;

        var authorizationResult = await AuthorizationService.AuthorizeAsync(user, policyName);

        return authorizationResult.Succeeded;
    }

    /// <summary>
    /// Works only with an in-process JS runtime; with any other runtime the cast gives null and
    /// nothing happens.
    /// </summary>
    void ScrollToPaginationButtons()
    {
        // Scrolling to the pagination buttons
        (JSRuntime as IJSInProcessRuntime)?.InvokeVoid("scrollToYByQuerySelector",
            ".pagination", null, null, null, "instant");
    }

    /// <summary>
    /// Asks the service for a link to the file, then navigates to it without forcing a reload and
    /// without replacing the history entry.
    /// </summary>
    async Task DownloadFile(string file)
    {
        var fileLink = await DowloadSoftwaresService.GetDownloadLinkFileAsync(file);
        NavigationManager.NavigateTo(fileLink, false, false);
    }

    /// <summary>
    /// Url, Title and AllowedAncestorUrls implement IWithBreadcrumbPage for the breadcrumb set up
    /// in OnInitializedAsync.
    /// </summary>
    public Task<string> Url => Task.FromResult(PageUrls.DownloadSoftware);
    public Task<string> Title => Task.FromResult(Loc["BreadcrumbTitle"].Value);

    /// <summary>
    /// Home is the only page accepted as a breadcrumb ancestor.
    /// </summary>
    public IEnumerable<string> AllowedAncestorUrls
    {
        get
        {
            yield return PageUrls.Home;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Added as an attribute on each element built here so the page's scoped CSS applies to it.
        const string cssScope = "b-ydv5h6sswl";

        builder.OpenComponent<Microsoft.AspNetCore.Components.Web.Extensions.Head.Title>(0);
        builder.AddAttribute(1, "Value", (string)Loc["TitlePage"]);
        builder.CloseComponent();

        // The grid and filters are built only for non-mobile layouts; mobile shows an information
        // component instead.
        if (!MediaQueries.IsMobile)
        {
            builder.OpenComponent<Spacer5>(2);
            builder.AddAttribute(3, "Vertical", true);
            builder.CloseComponent();

            // header with paging size and filters
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "list-header");
            builder.AddAttribute(7, cssScope);

            builder.OpenComponent<DataGridPageEntries>(8);
            builder.AddAttribute(9, "Label", (string)Loc["ElementPerPage"]);
            builder.AddAttribute(10, "ItemsPerPage", (object)_paginationIntValues);
            builder.AddAttribute(11, "ItemsPerPageChanged",
                EventCallback.Factory.Create<int>(this, ItemsPerPageChanged));
            builder.AddAttribute(12, "ShowAllPagesSwitch", (object)(bool?)false);
            builder.AddAttribute(13, "ItemsCount", (object)_softwares.TotalItems);
            builder.CloseComponent();

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "flex-row");
            builder.AddAttribute(17, cssScope);

            // ValueChanged stores the selection, and OnChange runs the handler with
            // ShortnameSelected, not with the event argument.
            builder.OpenComponent<DiscoveryInputSelect>(18);
            builder.AddAttribute(19, "placeHolder", (string)Loc["Designation"]);
            builder.AddAttribute(20, "Data", (object)ShortnameDictionnary);
            builder.AddAttribute(21, "class", "standard");
            builder.AddAttribute(22, "OnChange",
                EventCallback.Factory.Create<ChangeEventArgs>(this,
                    (ChangeEventArgs _) => GetSoftwaresByShortnameAsync(ShortnameSelected)));
            builder.AddAttribute(23, "Value", ShortnameSelected);
            builder.AddAttribute(24, "ValueChanged",
                EventCallback.Factory.Create<string>(this,
                    (string selected) => ShortnameSelected = selected));
            builder.AddAttribute(25, "ValueExpression",
                (object)(Expression<Func<string>>)(() => ShortnameSelected));
            builder.CloseComponent();

            builder.OpenComponent<Spacer4>(27);
            builder.AddAttribute(28, "Horizontal", true);
            builder.CloseComponent();

            // Same pattern as the shortname select, using yearsDictionary and YearSelected.
            builder.OpenComponent<DiscoveryInputSelect>(30);
            builder.AddAttribute(31, "placeHolder", (string)Loc["Millesim"]);
            builder.AddAttribute(32, "Data", (object)yearsDictionary);
            builder.AddAttribute(33, "class", "standard");
            builder.AddAttribute(34, "OnChange",
                EventCallback.Factory.Create<ChangeEventArgs>(this,
                    (ChangeEventArgs _) => GetSoftwaresByMillesimAsync(YearSelected)));
            builder.AddAttribute(35, "Value", YearSelected);
            builder.AddAttribute(36, "ValueChanged",
                EventCallback.Factory.Create<string>(this,
                    (string selected) => YearSelected = selected));
            builder.AddAttribute(37, "ValueExpression",
                (object)(Expression<Func<string>>)(() => YearSelected));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();

            // software grid
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "softwares-datagrid");
            builder.AddAttribute(40, cssScope);

            builder.OpenComponent<DataGrid<SoftwareModel>>(41);
            // The grid pulls every page through RemoteDataAsync instead of holding a local item
            // list.
            builder.AddAttribute(42, "RemoteDataProvider",
                (DataGridRemoteDataProvider<SoftwareModel>)RemoteDataAsync);
            builder.AddAttribute(43, "class", "no-alternate-color box-shadow");
            builder.AddAttribute(44, "Options", (object)_options);
            builder.AddAttribute(45, "id", DataGridId);
            builder.AddAttribute(46, "IdDatagrid", DataGridId);
            builder.AddAttribute(47, "OnPageChanged",
                EventCallback.Factory.Create<int>(this, (int _) => ScrollToPaginationButtons()));
            // Renders nothing while a search is pending, so "NoResult" appears only after a
            // finished load has come back empty.
            builder.AddAttribute(48, "EmptyListTemplate", (RenderFragment)(emptyBuilder =>
            {
                if (OnSearchingDatas) return;

                emptyBuilder.OpenElement(49, "div");
                emptyBuilder.AddAttribute(50, "class", "no-result");
                emptyBuilder.AddAttribute(51, cssScope);
                emptyBuilder.AddContent(52, (string)Loc["NoResult"]);
                emptyBuilder.CloseElement();
            }));
            builder.AddAttribute(53, "HeaderTemplate", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.OpenComponent<DataGridHeader<SoftwareModel>>(54);
                headerBuilder.AddAttribute(55, "SortNone", DatagridHelper.SortNone);
                headerBuilder.AddAttribute(56, "SortAscending", DatagridHelper.SortAscending);
                headerBuilder.AddAttribute(57, "SortDescending", DatagridHelper.SortDescending);
                headerBuilder.CloseComponent();
            }));
            builder.AddAttribute(58, "ColumnsTemplate", (RenderFragment)BuildColumnsTemplate);
            // Stores the rendered grid instance in _grid, which ItemsPerPageChanged, the select
            // handlers, ResetFilterAsync and OnAfterRender depend on.
            builder.AddComponentReferenceCapture(273,
                component => _grid = (DataGrid<SoftwareModel>)component);
            builder.CloseComponent();

            builder.CloseElement();
        }
        else
        {
            builder.OpenComponent<Discovery.Client.Components.MobileDisableInformation.MobileDisableInformation>(274);
            builder.AddAttribute(275, "HiddenMessage", true);
            builder.CloseComponent();
        }
    }
}
