using System.Collections;
using System.ComponentModel;
using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Privivan.Common.Paginate;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The online backups of the signed-in account, page by page, with their deletion, and the storage
/// used by each backed-up licence.
/// </summary>
public interface IOnlineBackupViewModel : IViewModelList<OnlineBackupModel>
{
    /// <summary>The page size the grid shows.</summary>
    int ItemsPerPage { get; set; }

    /// <summary>The count of all backups that match the last query.</summary>
    int TotalItems { get; }

    /// <summary>The storage used and granted, per licence.</summary>
    List<OnlineBackupFileSizeModel> BackupFilesSize { get; }

    /// <summary>The share of its storage a licence uses, from 0 to 100.</summary>
    int FilesUsagePercentage(OnlineBackupFileSizeModel model);

    /// <summary>One page of backups; newest first when no direction is given.</summary>
    Task<PaginatedResponse<OnlineBackupModel>> GetOnlineBackupsAsync<TSortDirection>(int skip, int take, string? sortedColumn,
        TSortDirection? sortDirection, List<Field>? fields, CancellationToken cancellationToken = default)
        where TSortDirection : struct, Enum;

    /// <summary>True when the backup was deleted.</summary>
    Task<bool> DeleteOnlineBackupAsync(int backupId);

    /// <summary>True when the backups were deleted.</summary>
    Task<bool> DeleteOnlineBackupsAsync(IEnumerable<int> backupIds);
}

public class OnlineBackupViewModel : ViewModelBase<OnlineBackupModel>, IOnlineBackupViewModel
{
    private readonly IOnlineBackupService _onlineBackupService;
    private readonly IUserService _userService;
    private List<OnlineBackupModel> _backups = new();

    public OnlineBackupViewModel(IOnlineBackupService onlineBackupService, IUserService userService)
    {
        _onlineBackupService = onlineBackupService;
        _userService = userService;
        Model = new OnlineBackupModel();
    }

    public int ItemsPerPage { get; set; }

    public int TotalItems { get; private set; }

    public List<OnlineBackupFileSizeModel> BackupFilesSize { get; private set; } = new();

    protected override Task InitializeCoreAsync() => LoadFilesSizeAsync();

    public int FilesUsagePercentage(OnlineBackupFileSizeModel model)
    {
        if (model is null || model.TotalSpace <= 0)
        {
            return 0;
        }
        return (int)Math.Clamp(Math.Round(model.UsedSpace * 100d / model.TotalSpace), 0, 100);
    }

    public async Task<PaginatedResponse<OnlineBackupModel>> GetOnlineBackupsAsync<TSortDirection>(int skip, int take, string? sortedColumn,
        TSortDirection? sortDirection, List<Field>? fields, CancellationToken cancellationToken = default)
        where TSortDirection : struct, Enum
    {
        var query = GridQuery.Create(skip, take, sortedColumn, sortDirection, ListSortDirection.Descending, fields);
        var response = await _onlineBackupService.GetOnlineBackupsAsync(_userService.PcfCode, query, cancellationToken)
                       ?? new PaginatedResponse<OnlineBackupModel>();
        _backups = response.Datas?.ToList() ?? new List<OnlineBackupModel>();
        TotalItems = response.TotalItems;
        return response;
    }

    public async Task<bool> DeleteOnlineBackupAsync(int backupId)
    {
        if (!(await _onlineBackupService.DeleteOnlineBackupAsync(backupId)).IsSuccess())
        {
            return false;
        }

        await LoadFilesSizeAsync();
        return true;
    }

    public async Task<bool> DeleteOnlineBackupsAsync(IEnumerable<int> backupIds)
    {
        var ids = backupIds?.ToList() ?? new List<int>();
        if (ids.Count == 0 || !(await _onlineBackupService.DeleteOnlineBackupsAsync(ids)).IsSuccess())
        {
            return false;
        }

        await LoadFilesSizeAsync();
        return true;
    }

    /// <summary>The storage shown above the list follows the deletions.</summary>
    private async Task LoadFilesSizeAsync()
    {
        BackupFilesSize = (await _onlineBackupService.GetOnlineBackupFilesSizeAsync(_userService.PcfCode)
                           ?? Enumerable.Empty<OnlineBackupFileSizeModel>())
            .OrderBy(f => f.ApplicationName)
            .ThenBy(f => f.LicenceNumber)
            .ToList();
        StateHasChanged();
    }

    public IEnumerator<OnlineBackupModel> GetEnumerator() => _backups.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
