/*
 * Serves a grid one page of the account's online-backup history at a time. Each call turns the
 * grid's skip, take, sort column, sort direction and fields into a query through GridQuery. It
 * then asks the backup service for that page with the user service's PcfCode. The page is kept for
 * enumeration and its total count for the pager; nothing is loaded at initialization.
 */
using System.Collections;
using System.ComponentModel;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Privivan.Common.Paginate;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>The history of the online backups of the signed-in account, page by page.</summary>
public interface IOnlineBackupHistoryViewModel : IViewModelList<OnlineBackupHistoryModel>
{
    int ItemsPerPage { get; set; }

    int TotalItems { get; }

    /// <summary>
    /// One page of events, latest first when no direction is given. <paramref name="filters"/> are the
    /// grid's raw filters; the query is made of <paramref name="fields"/>, which the view builds from them.
    /// </summary>
    Task<PaginatedResponse<OnlineBackupHistoryModel>> GetOnlineBackupsAsync<TSortDirection>(int skip, int take, IEnumerable? filters,
        string? sortedColumn, TSortDirection? sortDirection, List<Field>? fields, CancellationToken cancellationToken = default)
        where TSortDirection : struct, Enum;
}

public class OnlineBackupHistoryViewModel : ViewModelBase<OnlineBackupHistoryModel>, IOnlineBackupHistoryViewModel
{
    private readonly IOnlineBackupService _onlineBackupService;
    private readonly IUserService _userService;
    private List<OnlineBackupHistoryModel> _events = new();

    public OnlineBackupHistoryViewModel(IOnlineBackupService onlineBackupService, IUserService userService)
    {
        _onlineBackupService = onlineBackupService;
        _userService = userService;
        Model = new OnlineBackupHistoryModel();
    }

    public int ItemsPerPage { get; set; }

    public int TotalItems { get; private set; }

    public async Task<PaginatedResponse<OnlineBackupHistoryModel>> GetOnlineBackupsAsync<TSortDirection>(int skip, int take, IEnumerable? filters,
        string? sortedColumn, TSortDirection? sortDirection, List<Field>? fields, CancellationToken cancellationToken = default)
        where TSortDirection : struct, Enum
    {
        // Descending is the direction used when the grid gives none, so with no sort chosen the
        // latest events come first.
        var query = GridQuery.Create(skip, take, sortedColumn, sortDirection, ListSortDirection.Descending, fields);
        // The cancellation token goes through to the service, so a grid that abandons a request
        // can cancel it.
        var response = await _onlineBackupService.GetOnlineBackupsHistoryAsync(_userService.PcfCode, query, cancellationToken)
                       ?? new PaginatedResponse<OnlineBackupHistoryModel>();
        // A null reply or null Datas leaves an empty list, and TotalItems then takes the empty
        // response's count.
        _events = response.Datas?.ToList() ?? new List<OnlineBackupHistoryModel>();
        TotalItems = response.TotalItems;
        // Returns the service's response itself, not one rebuilt from the stored list.
        return response;
    }

    public IEnumerator<OnlineBackupHistoryModel> GetEnumerator() => _events.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
