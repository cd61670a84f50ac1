/*
 * Backup events with explicit values that step by ten, from None at 0 to UploadTaskFilesFailed at
 * 180. Because each number is fixed, reordering members keeps their values, and the gaps leave
 * room for new ones.
 */
namespace Discovery.BusinessLogic.Models;

public enum BackupEvent
{
    None = 0,
    InitBackup = 10,
    SaveBackup = 20,
    DoBackup = 30,
    WebAccess = 40,
    WebAccessPartner = 50,
    DownloadBackup = 60,
    DownloadBackupPartner = 70,
    UpdateBackup = 80,
    UpdateAccount = 90,
    DeleteBackup = 100,
    UpdateAccountPassword = 110,
    BackupToOnlineFolderFailed = 120,
    BackupToOnlineFolderCancelled = 130,
    BackupToOnlineFolderSuccessful = 140,
    CompareLocalAndOnlineFoldersFailed = 150,
    CompareLocalAndOnlineFoldersCancelled = 160,
    CompareLocalAndOnlineFoldersSuccessful = 170,
    UploadTaskFilesFailed = 180
}
