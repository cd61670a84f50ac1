// Stand-in for the web API's data: the online backups of the tiers, their history and storage.
using Discovery.BusinessLogic.Models;
using Discovery.Dto.OnlineBackup;

namespace DiscoveryServer.Store;

public partial class SeedData
{
    public List<StoredOnlineBackup> OnlineBackups { get; set; } = new();
    public List<StoredOnlineBackupEvent> OnlineBackupEvents { get; set; } = new();
    public List<StoredOnlineBackupSpace> OnlineBackupSpaces { get; set; } = new();
}

/// <summary>A backup file kept online for a tier; its bytes are made from its id and size.</summary>
public class StoredOnlineBackup
{
    public string PcfCode { get; set; } = "";
    public OnlineBackupDto Backup { get; set; } = new();
}

/// <summary>One event of a tier's backup history; the event by its name, so that the list filters on it.</summary>
public class StoredOnlineBackupEvent
{
    public string PcfCode { get; set; } = "";
    public int Id { get; set; }
    public int LicenceNumber { get; set; }
    public string? ApplicationName { get; set; }
    public string? Title { get; set; }
    public string? CustomName { get; set; }
    public BackupEvent BackupEvent { get; set; }
    public DateTime EventDateTimeUtc { get; set; }
}

/// <summary>The online space, in bytes, granted to the backups of a tier's licence.</summary>
public class StoredOnlineBackupSpace
{
    public string PcfCode { get; set; } = "";
    public int LicenceNumber { get; set; }
    public string? ApplicationName { get; set; }
    public long TotalSpace { get; set; }
}
