/*
 * Shows the user's SaaS folders in a grid that is paged, filtered and sorted on the server, and
 * lets the user mark favorites or launch a folder from script. The grid calls RemoteDataAsync with
 * paging, filter and sort arguments. That method maps model property names to server field names,
 * queries the folder service, and from each returned page rebuilds three value lists. The column
 * filter dropdown providers read those lists after waiting on a shared TaskCompletionSource. After
 * the first render, script receives a .NET object reference and calls back into
 * CanLaunchFolderAsync or PopupBlockerMessageAsync, which show localized error modals. Adding a
 * favorite highlights its row and shows a message, and a one-shot timer clears both after three
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.Saas;
using Discovery.Client.Components.Filter;
using Discovery.Client.Components.Modals;
using Discovery.Client.Helpers;
using Discovery.Client.SaasLauncher;
using Privivan.Blazor.Components;
using Privivan.Common;
using Privivan.Common.Paginate;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Field = Privivan.Common.Paginate.Field;
using SortParameter = Privivan.Common.Paginate.SortParameter;
using Condition = Privivan.Common.Paginate.Condition;
using BlazorCondition = Privivan.Blazor.Components.Condition;

namespace Discovery.Client.Components.Saas;

public partial class MyFoldersLauncher : ComponentBase, IDisposable
{
    private const string DataGridId                                                            = "saas-folder-data-grid";
    private readonly              string                  _dataGridId                          = Guid.NewGuid().ToString();
    private readonly              FilterContext<SaasFolderModel> _filterContext                = new();
    /// <summary>
    /// Gate between page loads and the filter dropdown providers. RemoteDataAsync completes it once
    /// the caches are rebuilt. HandleFilterInputChange replaces it with a fresh, uncompleted
    /// instance, so providers called after a filter change wait for the next load instead of
    /// returning lists from before the change.
    /// </summary>
    private                       TaskCompletionSource _dataProviderCacheTcs                   = new();
    private                       int                     _totalItems                          = 1000;
    private static readonly       DateTime                _lastVisitFake                       = DateTime.Now;
    private                       DataGrid<SaasFolderModel>  _grid;
    private                       bool                    _initialized;
    /// <summary>
    /// Value-to-label maps for the filter dropdowns. They hold only the values found on the most
    /// recently loaded page, not across all folders, and are null until the first load.
    /// </summary>
    private                       Dictionary<string, string> _folderNameDataProviderCache;
    private                       Dictionary<string, string> _softwareDataProviderCache    ;
    private                       Dictionary<string, string> _licenceNumberDataProviderCache;

    /// <summary>
    /// Static, so every instance shares these grid settings. RemoteFiltering with InlineFilters
    /// sends filter input to RemoteDataAsync instead of filtering rows locally.
    /// </summary>
    private static readonly DataGridOptions _dataGridOptions = new()
    {
        ItemsPerPage       = new[] {10, 20, 50, 100},
        IsExtended         = true,
        ExtendedRows       = true,
        ShowSearchBar      = false,
        HidePagination     = false,
        PreviousPageLabel  = "<div class=\"material-icons\">keyboard_arrow_left</div>",
        NextPageLabel      = "<div class=\"material-icons\">keyboard_arrow_right</div>",
        ShowHeader         = true,
        HidePageEntries    = true,
        InlineFilters        = true,
        ShowLoader           = false,
        RemoteFiltering      = true,
        MaxPaginationElement = 7,
        DisableRowSelection  = true
    };

    /// <summary>
    /// Number of favorites among the rows of the last loaded page. RemoteDataAsync recomputes it on
    /// each load, and CreateFavoriteFolder increments it before its limit check.
    /// </summary>
    private int                     _numberFavorite;
    /// <summary>
    /// Folder whose row receives the "favorite" class while the confirmation message is shown; the
    /// timer callback resets it and the message flag.
    /// </summary>
    private SaasFolderModel?        _newFavorite;
    private bool                    _newFavoriteMessage;
    private Timer?                  _timer;

    /// <summary>
    /// Created in OnInitialized, which runs before the first render, so the null check in
    /// OnAfterRender passes and script receives the reference once.
    /// </summary>
    private DotNetObjectReference<MyFoldersLauncher> dotNetReference;
    

    [Inject]
    private IStringLocalizer<MyFoldersLauncher> Loc { get; set; }

    [Inject]
    private ISaasFolderService SaasFolderService { get; set; }

    [Inject]
    private AppStore Store { get; set; }
    [Inject]
    private IHttpService Http { get; set; }
    [Inject]
    private IJSRuntime JSRuntime { get; set; }
    [Inject]
    private IModalService ModalService { get; set; }

    private string JsonString(SaasFolderModel model) => JsonSerializer.Serialize(model);
    
    private RenderFragment<IModalOptions> SavedModalContent { get; set; }
    private IModalOptions? SavedModalOptions { get; set; }
    
    /// <summary>
    /// Empty until OnInitializedAsync has run and "loaded" from then on, so markup can switch a CSS
    /// class once the component is set up.
    /// </summary>
    private string LoadedClass
    {
        get { if(!_initialized) return string.Empty;
            return "loaded"; }
    }
    /// <summary>
    /// The reset control is disabled while the filter context reports that there is nothing to
    /// reset.
    /// </summary>
    private bool FilterDisabled => !_filterContext.CanReset();

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);
        if (firstRender && dotNetReference != null)
        {
            // Runs only on the first render, so the script side receives the object reference a
            // single time; the call is not awaited.
            JSRuntime.InvokeVoidAsync("SetSaasFolderDotNetObject", dotNetReference);
        }
    }
    protected override void OnInitialized()
    {
        base.OnInitialized();
        dotNetReference = DotNetObjectReference.Create(this);

    }
    protected override async Task OnInitializedAsync()
    {
        _initialized = true;
        await Task.CompletedTask;
    }
    /// <summary>
    /// Called from script before a folder opens; true lets the launch continue. When the service
    /// result equals HttpStatusCode.Locked, the user is told an open operation is already in
    /// progress. Any other failure gets the generic error text. In both failure cases the modal is
    /// awaited before false is returned.
    /// </summary>
    [JSInvokable("CanLaunchFolderAsync")]
    public async Task<bool> CanLaunchFolderAsync(SaasFolderModel model)
    {
        var result = await SaasFolderService.OpenSoftAsync(model);
        if(!result.IsSuccess())
        {
            
            string errortitle;
            if (result == HttpStatusCode.Locked)
            {
               errortitle= Loc["FolderOpenOperationInProgressTitle"];
                SavedModalContent = (options)=> (builder) =>
                {
                   // The folder name is HTML-encoded because AddMarkupContent inserts the
                   // formatted text as raw markup.
                   builder.AddMarkupContent(0,string.Format(Loc["FolderOpenOperationInProgressMessage"], WebUtility.HtmlEncode(model.FolderName)));
                    
                };
            }
            
            else
            {
                errortitle = Loc["FolderOpenSystemErrorTitle"];
                SavedModalContent = (options) => (builder) =>
                {
                    builder.AddMarkupContent(0,Loc["FolderOpenErrorMessage"]);
                };
            }
            

            // The content and options are stored in properties and passed to ShowModal; the single
            // button closes the modal with a true result.
            SavedModalOptions = new ModalOptions(ModalType.Error, 
                errortitle,
                new ModalCloseButton(), 
                new ModalButton(Loc["PopupClose"], true, ModalButton.BoolResult(true), "btn-2 cta s")
            );
            await ModalService.ShowModal(SavedModalContent, SavedModalOptions);
            return false;
        }
        return true;

    }
    /// <summary>
    /// Called from script when the browser blocked the folder popup; it shows an error modal with
    /// the system error title and the popup-blocker text.
    /// </summary>
    [JSInvokable("PopupBlockerMessageAsync")]
    public async Task PopupBlockerMessageAsync(SaasFolderModel model)
    {
        SavedModalContent = (options) => (builder) =>
        {
            builder.AddMarkupContent(0,Loc["PopupBlocker"]);
        
        };

        SavedModalOptions = new ModalOptions(ModalType.Error, 
            Loc["FolderOpenSystemErrorTitle"],
            new ModalCloseButton(), 
            new ModalButton(Loc["PopupClose"], true, ModalButton.BoolResult(true), "btn-2 cta s")
        );
        await ModalService.ShowModal(SavedModalContent, SavedModalOptions);
    }


    /// <summary>
    /// Forwards the chosen page size to the grid; nothing happens while the grid reference is not
    /// yet bound.
    /// </summary>
    private void ItemsPerPageChanged(int itemCount)
    {
        _grid?.ItemsPerPageChanged(itemCount);
    }

    private void ResetFilter()
    {
        _filterContext.Reset();
    }

    /// <summary>
    /// Matches by FolderId rather than by reference, so a reloaded row for the same folder still
    /// gets the highlight.
    /// </summary>
    private string FavoriteClass(SaasFolderModel saasFolderModel)
        => _newFavorite?.FolderId == saasFolderModel.FolderId ? "favorite" : string.Empty;

    private void HandleFilterInputChange(DataGridColumn<SaasFolderModel> column, string value)
    {
        // The gate is reset before the change is forwarded, so dropdown providers triggered by the
        // resulting reload wait for the new page instead of reading old lists.
        _dataProviderCacheTcs = new();
        Utilities.HandleFilterRuleValueChangedAsync(_grid, column, new ChangeEventArgs() { Value = value});
    }

    private async Task<DataGridRemotePageResult<SaasFolderModel>> RemoteDataAsync(
        int skip,
        int take,
        IReadOnlyDictionary<string, DataGridRemoteFilter> filters,
        string? sortedColumn,
        SortDirection? sortDirection,
        CancellationToken cancellationToken)
    {
        // Setting default sort when nothing is selected.
        var paginateSortParameters = new List<SortParameter>();
        // Example: with no column chosen, the query sorts by "FolderLabel" ascending.
        if (string.IsNullOrEmpty(sortedColumn))
        {
            sortedColumn  = nameof(SaasFolderModel.FolderName);
            sortDirection = SortDirection.Ascending;

        }
        // Only Ascending maps to ascending; any other direction, including null with a column set,
        // is sent as descending. Example: ApplicationName with Descending becomes ("ArticleLabel",
        // Descending).
        paginateSortParameters.Add(new (ModelPropertyNameToDtoPropertyName(sortedColumn), sortDirection == SortDirection.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));

        
        var paginateFilterFields = new List<Field>();
        foreach (var filter in filters)
        {
            // Each filter value is sent as its string form, whatever its type.
            var value = filter.Value.Value.ToString();

            paginateFilterFields.Add(new (
                ModelPropertyNameToDtoPropertyName(filter.Key),
                ConvertCondition(filter.Value.Condition),
                value!
            ));
        }

        var paginateQuery = new PaginateQuery(skip, take, paginateSortParameters, paginateFilterFields);

        var result = await SaasFolderService.Get(paginateQuery, cancellationToken);

        if(result is null)
        {
            // On a null result the grid gets an empty page with a total of zero, and the caches
            // and gate keep their current state.
            return new DataGridRemotePageResult<SaasFolderModel>(0, Array.Empty<SaasFolderModel>());
        }
        var datagridresult = new DataGridRemotePageResult<SaasFolderModel>(result.TotalItems, result.Datas);
        // Distinct runs before ToDictionary because ToDictionary throws on duplicate keys. Two
        // folders named "A" on one page yield a single entry, "A" to "A"; the licence map is built
        // the same way.
        _folderNameDataProviderCache = datagridresult.Distinct(new FolderNameEqualityComparer()).ToDictionary(k => k.FolderName, v => v.FolderName);
        _softwareDataProviderCache = datagridresult.Select(o => o.ApplicationName).Distinct().ToDictionary(k => k, v => v);
        _licenceNumberDataProviderCache = datagridresult.Distinct(new LicenceEqualityComparer()).ToDictionary(k => k.LicenceNumber, v => v.LicenceNumber);
        // TrySetResult, rather than SetResult, does not throw when an earlier load has already
        // completed the same gate.
        _dataProviderCacheTcs.TrySetResult();
        // Counts only the favorites among this page's rows.
        _numberFavorite = datagridresult.Count(o => o.Favorite);
        return datagridresult;
    }

    /// <summary>
    /// The count is raised before the check, so with five favorites on the page it becomes 6 and no
    /// request is sent. On success the grid is refreshed and the folder is highlighted.
    /// StateHasChanged shows the message at once, and the three-second timer clears it.
    /// </summary>
    private async Task CreateFavoriteFolder(SaasFolderModel folder)
    {
        _numberFavorite++;
        if (_numberFavorite <= 5)
        {
            if(await SaasFolderService.CreateFavoriteFolder(folder))
            {
                await _grid.UpdateFilterAsync();
                _newFavorite        = folder;
                _newFavoriteMessage = true;
                
                StartTimer();
                StateHasChanged();
            }
        }
    }

    private async Task DeleteFavoriteFolder(SaasFolderModel folder)
    {
        // The grid is refreshed after the delete so the rows are fetched again from the server.
        await SaasFolderService.DeleteFavoriteFolder(folder);
        await _grid.UpdateFilterAsync();
    }

    /// <summary>
    /// Translates grid column property names into the server's field names. Example:
    /// "LicenceNumber" becomes "License"; any unlisted name becomes an empty string.
    /// </summary>
    private static string ModelPropertyNameToDtoPropertyName(string modelPropertyName)
    {
        return modelPropertyName switch
        {
            nameof(SaasFolderModel.FolderName)    => "FolderLabel",
            nameof(SaasFolderModel.ApplicationName) => "ArticleLabel",
            nameof(SaasFolderModel.LicenceNumber) => "License",
            _                                                   => String.Empty
        };
    }

    /// <summary>
    /// Maps each grid condition to the query condition of the same name; any condition not listed
    /// falls back to Equal.
    /// </summary>
    private static Condition ConvertCondition(BlazorCondition condition)
    {
        return condition switch
        {
            BlazorCondition.NotContains       => Condition.NotContains,
            BlazorCondition.NotEqual          => Condition.NotEqual,
            BlazorCondition.DoesNotStartWith  => Condition.DoesNotStartWith,
            BlazorCondition.Equal             => Condition.Equal,
            BlazorCondition.LessOrEqual       => Condition.LessOrEqual,
            BlazorCondition.Less              => Condition.Less,
            BlazorCondition.Greater           => Condition.Greater,
            BlazorCondition.GreaterOrEqual    => Condition.GreaterOrEqual,
            BlazorCondition.Contains          => Condition.Contains,
            BlazorCondition.DoesNotEndWith    => Condition.DoesNotEndWith,
            _                                 => Condition.Equal
        };
    }

    // DataProviders ----------------------------------------------------------------------------------------------------

    private async Task<IReadOnlyDictionary<string, string>> FolderNameDataProvider(string folderName, int resultCount, CancellationToken cancellationToken)
    {
        // Waits for the current page load to finish, then returns the whole cached map; the search
        // text and count arguments do not narrow it.
        await  _dataProviderCacheTcs.Task;
        return _folderNameDataProviderCache;
    }

    private async Task<IReadOnlyDictionary<string, string>> SoftwareDataProviderCache(string software, int resultCount, CancellationToken cancellationToken)
    {
        await  _dataProviderCacheTcs.Task;
        return _softwareDataProviderCache;
    }

    private async Task<IReadOnlyDictionary<string, string>> LicenceNumberDataProviderCache(string licenceNumber, int resultCount, CancellationToken cancellationToken)
    {
        await  _dataProviderCacheTcs.Task;
        return _licenceNumberDataProviderCache;
    }

    // Timer ------------------------------------------------------------------------------------------------------------

    private void StartTimer()
    {
        // Checked twice: the outer check avoids taking the lock while a timer exists, and the
        // inner one stops two threads that both passed it from creating two timers.
        if (!IsTimerRunning())
        {
            lock (_syncRoot) //Synchronization should always be required (necessity to avoid possible multithreading conflicts)
            {
                if (!IsTimerRunning())
                {
                    // Due after 3000 ms with a period of -1 (Timeout.Infinite), so the callback
                    // fires once.
                    _timer = new Timer(TimerCallback, null, 3000, -1);
                }
            }
        }
    }

    private void StopTimer()
    {
        if (IsTimerRunning())
        {
            lock (_syncRoot) //Synchronization should always be required (necessity to avoid possible multithreading conflicts)
            {
                if (IsTimerRunning())
                {
                    // Change(-1, -1) stops further callbacks before disposing; setting the field
                    // to null marks the timer as stopped, so StartTimer can create a new one.
                    _timer!.Change(-1, -1);
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }
    }

    private bool IsTimerRunning()
    {
        return _timer != null;
    }

    /// <summary>
    /// Runs on a timer thread three seconds after a favorite is added; it clears the highlight and
    /// message, releases the timer and re-renders.
    /// </summary>
    private void TimerCallback(object? state)
    {
        _newFavorite = null;
        _newFavoriteMessage = false;
        StopTimer();
        StateHasChanged();
    }

    // Dispose pattern --------------------------------------------------------------------------------------------------
    private readonly        object _syncRoot = new ();
    /// <summary>
    /// Treats two models as equal when their FolderName values match. A null name hashes to 0, so
    /// models without a name group together.
    /// </summary>
    private class FolderNameEqualityComparer : IEqualityComparer<SaasFolderModel>
    {
        public bool Equals(SaasFolderModel? x, SaasFolderModel? y)
        {
            return x?.FolderName == y?.FolderName;
        }

        public int GetHashCode([DisallowNull] SaasFolderModel obj)
        {
            return obj?.FolderName?.GetHashCode() ?? 0;
        }
    }

    /// <summary>
    /// Treats two models as equal when their ArtShortName values match, with null names hashing to
    /// 0.
    /// </summary>
    private class SoftwareEqualityComparer : IEqualityComparer<SaasFolderModel>
    {
        public bool Equals(SaasFolderModel? x, SaasFolderModel? y)
        {
            return x?.ArtShortName == y?.ArtShortName;
        }

        public int GetHashCode([DisallowNull] SaasFolderModel obj)
        {
            return obj?.ArtShortName?.GetHashCode() ?? 0;
        }
    }

    /// <summary>
    /// Treats two models as equal when their LicenceNumber values match; RemoteDataAsync uses it to
    /// remove duplicate licences before building their map.
    /// </summary>
    private class LicenceEqualityComparer : IEqualityComparer<SaasFolderModel>
    {
        public bool Equals(SaasFolderModel? x, SaasFolderModel? y)
        {
            return x?.LicenceNumber == y?.LicenceNumber;
        }

        public int GetHashCode([DisallowNull] SaasFolderModel obj)
        {
            return obj?.LicenceNumber?.GetHashCode() ?? 0;
        }
    }
    
    /// <summary>
    /// Stops the timer only when called with disposing true. _disposedValue turns any later call
    /// into a no-op.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                StopTimer();
            }
            _disposedValue = true;
        }
    }

    bool _disposedValue;
    /// <summary>
    /// Follows the standard dispose pattern: Dispose(true) stops the timer, and SuppressFinalize
    /// tells the runtime not to finalize this instance.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
