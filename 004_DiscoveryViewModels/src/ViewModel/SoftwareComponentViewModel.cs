/*
 * Lists the software components that a licence of the signed-in account may download. Every read
 * goes through ReadAsync, which asks the detail service with the account's PcfCode and License and
 * records TotalItems. The generic method replaces the held rows with one grid page. The batch
 * method appends to those rows and clears them first when skip is 0, so mobile batches must be
 * read in order starting at 0. License must be set before either read.
 */
using System.Collections;
using System.ComponentModel;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Privivan.Common.Paginate;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The components that can be downloaded with a licence of the signed-in account. The desktop grid
/// reads page by page; the mobile list grows by batches. The view model holds the rows read last
/// (the page, or the whole mobile list).
/// </summary>
public interface ISoftwareComponentViewModel : IViewModelList<SoftwareComponentModel>
{
    /// <summary>Set by the view from the licence shown.</summary>
    int License { get; set; }

    int ItemsPerPage { get; set; }

    int TotalItems { get; }

    Task<PaginatedResponse<SoftwareComponentModel>> GetComponentsAsync<TSortDirection>(int skip, int take, string? sortedColumn,
        TSortDirection? sortDirection, List<Field>? fields, CancellationToken cancellationToken = default)
        where TSortDirection : struct, Enum;

    /// <summary>Reads the next batch (from <paramref name="skip"/>) and returns the whole list read so far.</summary>
    Task<List<SoftwareComponentModel>> GetComponentsAsync(int skip, int take);
}

public class SoftwareComponentViewModel : ViewModelBase<SoftwareComponentModel>, ISoftwareComponentViewModel
{
    /// <summary>
    /// Used when the grid gives no sort column and for every mobile batch, so each batch is asked
    /// in the same order.
    /// </summary>
    private const string DefaultSortColumn = nameof(SoftwareComponentModel.ComponentName);

    private readonly ISoftwareDetailService _softwareDetailService;
    private readonly IUserService _userService;
    private List<SoftwareComponentModel> _components = new();

    public SoftwareComponentViewModel(ISoftwareDetailService softwareDetailService, IUserService userService)
    {
        _softwareDetailService = softwareDetailService;
        _userService = userService;
        Model = new SoftwareComponentModel();
    }

    public int License { get; set; }

    public int ItemsPerPage { get; set; }

    public int TotalItems { get; private set; }

    public async Task<PaginatedResponse<SoftwareComponentModel>> GetComponentsAsync<TSortDirection>(int skip, int take, string? sortedColumn,
        TSortDirection? sortDirection, List<Field>? fields, CancellationToken cancellationToken = default)
        where TSortDirection : struct, Enum
    {
        // A null, empty or blank column falls back to the component name.
        var response = await ReadAsync(GridQuery.Create(skip, take, string.IsNullOrWhiteSpace(sortedColumn) ? DefaultSortColumn : sortedColumn,
            sortDirection, ListSortDirection.Ascending, fields), cancellationToken);
        // Datas cannot be null here because ReadAsync filled it. The rows are replaced rather than
        // appended, so enumerating yields only this page.
        _components = response.Datas.ToList();
        return response;
    }

    public async Task<List<SoftwareComponentModel>> GetComponentsAsync(int skip, int take)
    {
        var response = await ReadAsync(GridQuery.Create(skip, take, DefaultSortColumn, null, ListSortDirection.Ascending, null), CancellationToken.None);
        // Skip 0 starts a new list. For example, batches (0,20) and (20,20) hold 40 rows; a later
        // (0,20) leaves 20 rows instead of 60.
        if (skip == 0)
        {
            _components.Clear();
        }
        _components.AddRange(response.Datas);
        // Returns a copy, so the caller's list stays the same when later batches are added.
        return _components.ToList();
    }

    private async Task<PaginatedResponse<SoftwareComponentModel>> ReadAsync(PaginateQuery query, CancellationToken cancellationToken)
    {
        // A null response becomes an empty one, so both callers can go on without a null check.
        var response = await _softwareDetailService.GetComponentsAsync(_userService.PcfCode, License, query, cancellationToken)
                       ?? new PaginatedResponse<SoftwareComponentModel>();
        // Both public reads enumerate Datas, so a missing list is made empty rather than left
        // null.
        response.Datas ??= Enumerable.Empty<SoftwareComponentModel>();
        // Set on every read, page or batch, so it follows the last query.
        TotalItems = response.TotalItems;
        return response;
    }

    public IEnumerator<SoftwareComponentModel> GetEnumerator() => _components.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
