using System.Linq.Expressions;
using Discovery.BusinessLogic.Models;
using Discovery.Client.Helpers;
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.Icon;
using Privivan.Blazor.Components.CallToAction;

namespace Discovery.Client.Components.TrialVersions;

public partial class TrialVersionsOnLine
{
    /// <summary>
    ///     User settings in DataGrid
    /// </summary>
    private static readonly DataGridOptions _options = new DataGridOptions()
    {
        IsExtended = true,
        ExtendedRows = true,
        ShowSelectBoxes = true,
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
        //in seconds
        AllowAutoRefresh = true,
        RefreshElapsedTime = 10,
    };
}
