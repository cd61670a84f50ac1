/*
 * Declares online backup management for an account: paginated, cancellable listings of backups and
 * of their history by pcf code, deletion of one or several backups by id with an integer result,
 * saving a backup and reading file sizes.
 */
using Discovery.BusinessLogic.Models;
using Privivan.Common.Paginate;

namespace Discovery.BusinessLogic.Services;

public interface IOnlineBackupService
{
    Task<PaginatedResponse<OnlineBackupModel>> GetOnlineBackupsAsync(string pcfCode, PaginateQuery paginateQuery,
        CancellationToken cancellationToken);

    Task<int> DeleteOnlineBackupAsync(int backupId);

    Task<int> DeleteOnlineBackupsAsync(IEnumerable<int> backupIds);

    Task<PaginatedResponse<OnlineBackupHistoryModel>> GetOnlineBackupsHistoryAsync(string pcfCode,
        PaginateQuery paginateQuery, CancellationToken cancellationToken);

    Task<bool> SaveOnlineBackupAsync(OnlineBackupModel model);
    Task<IEnumerable<OnlineBackupFileSizeModel>> GetOnlineBackupFilesSizeAsync(string pcfCode);
}
