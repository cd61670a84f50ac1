// Stand-in for the web API's database: the online backups part of the store.
using Discovery.BusinessLogic.Models;
using Discovery.Dto.OnlineBackup;

namespace DiscoveryServer.Store;

public partial class DataStore
{
    public IEnumerable<StoredOnlineBackup> OnlineBackupsOf(string? pcfCode)
        => Data.OnlineBackups.Where(b => string.Equals(b.PcfCode, pcfCode, StringComparison.OrdinalIgnoreCase));

    public StoredOnlineBackup? FindOnlineBackup(int backupId) => Data.OnlineBackups.FirstOrDefault(b => b.Backup.Id == backupId);

    /// <summary>Storage per licence: the granted space and the sizes of the backups it holds.</summary>
    public IEnumerable<OnlineBackupFileSizeDto> OnlineBackupFileSizesOf(string? pcfCode)
        => Data.OnlineBackupSpaces
            .Where(s => string.Equals(s.PcfCode, pcfCode, StringComparison.OrdinalIgnoreCase))
            .Select(s => new OnlineBackupFileSizeDto
            {
                LicenceNumber = s.LicenceNumber,
                ApplicationName = s.ApplicationName,
                TotalSpace = s.TotalSpace,
                UsedSpace = OnlineBackupsOf(pcfCode).Where(b => b.Backup.LicenceNumber == s.LicenceNumber).Sum(b => b.Backup.Size),
            });

    /// <summary>Records what happened to a backup in its tier's history.</summary>
    public void AddOnlineBackupEvent(StoredOnlineBackup backup, BackupEvent backupEvent)
        => Data.OnlineBackupEvents.Add(new StoredOnlineBackupEvent
        {
            PcfCode = backup.PcfCode,
            Id = Data.OnlineBackupEvents.Select(e => e.Id).DefaultIfEmpty().Max() + 1,
            LicenceNumber = backup.Backup.LicenceNumber,
            ApplicationName = backup.Backup.ApplicationName,
            Title = backup.Backup.Title,
            CustomName = backup.Backup.CustomName,
            BackupEvent = backupEvent,
            EventDateTimeUtc = DateTime.UtcNow,
        });

    /// <summary>The backup file: as many bytes as its size, the same at each download.</summary>
    public static byte[] OnlineBackupBytes(OnlineBackupDto backup)
    {
        var bytes = new byte[backup.Size];
        for (var i = 0; i < bytes.Length; i++)
        {
            bytes[i] = (byte)((backup.Id * 31 + i) % 251);
        }
        return bytes;
    }

    public static OnlineBackupHistoryDto ToDto(StoredOnlineBackupEvent e) => new()
    {
        Id = e.Id,
        LicenceNumber = e.LicenceNumber,
        ApplicationName = e.ApplicationName,
        Title = e.Title,
        CustomName = e.CustomName,
        BackupEvent = (int)e.BackupEvent,
        EventDateTimeUtc = e.EventDateTimeUtc,
    };
}
