// Replaces the maker's UI kit: the display and behaviour options of a data grid.
namespace Privivan.Blazor.Components;

public class DataGridOptions
{
    /// <summary>The page sizes offered; the first one is the initial page size.</summary>
    public IEnumerable<int> ItemsPerPage { get; set; } = new[] { 10, 20, 50, 100 };

    /// <summary>Adds the "extended" class to the grid (full-width layout).</summary>
    public bool IsExtended { get; set; }

    /// <summary>Adds the "extended-rows" class to the grid (taller rows).</summary>
    public bool ExtendedRows { get; set; }

    /// <summary>A check box column that selects rows.</summary>
    public bool ShowSelectBoxes { get; set; }

    /// <summary>A click on a row does not select it (the check boxes still do).</summary>
    public bool DisableRowSelection { get; set; }

    /// <summary>Shows the SearchBarTemplate and FilterButtonTemplate above the table.</summary>
    public bool ShowSearchBar { get; set; }

    public bool HidePagination { get; set; }

    /// <summary>Hides the page size chooser inside the grid (pages place their own DataGridPageEntries).</summary>
    public bool HidePageEntries { get; set; }

    /// <summary>Markup of the pager's "previous" and "next" buttons.</summary>
    public string PreviousPageLabel { get; set; } = "‹";

    public string NextPageLabel { get; set; } = "›";

    public bool ShowHeader { get; set; } = true;

    /// <summary>The filters of the filterable columns show in a row under the header.</summary>
    public bool InlineFilters { get; set; } = true;

    /// <summary>Shows the OverlayTemplate while any load runs.</summary>
    public bool ShowLoader { get; set; }

    /// <summary>Shows the OverlayTemplate while the remote data provider runs.</summary>
    public bool ShowLoaderOnRemoteLoading { get; set; }

    /// <summary>Filtering, sorting and paging are left to the remote data provider (the grid uses it whenever it has one).</summary>
    public bool RemoteFiltering { get; set; }

    /// <summary>Waits this long after a filter change before loading, so that typing loads once.</summary>
    public int RemoteFilteringMillisecondTimeout { get; set; }

    /// <summary>The most page buttons the pager shows.</summary>
    public int MaxPaginationElement { get; set; } = 7;

    /// <summary>Detail rows (DataDetail) are open when a page loads.</summary>
    public bool DetailDefaultVisible { get; set; }

    /// <summary>Reloads every RefreshElapsedTime seconds while the grid's AutoRefreshPredicate holds.</summary>
    public bool AllowAutoRefresh { get; set; }

    public int RefreshElapsedTime { get; set; } = 10;

    /// <summary>Attributes added to the table header.</summary>
    public Dictionary<string, object> HeaderAdditionalAttibutes { get; set; } = new();
}
