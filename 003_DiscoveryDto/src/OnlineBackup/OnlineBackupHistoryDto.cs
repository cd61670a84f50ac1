namespace Discovery.Dto.OnlineBackup;

/// <summary>
/// One event of the online backup history (backup made, downloaded, deleted…). BackupEvent is
/// the event code as a number.
/// </summary>
public class OnlineBackupHistoryDto
{
    public int Id { get; set; }
    public int LicenceNumber { get; set; }
    public string? ApplicationName { get; set; }
    public string? Title { get; set; }
    public string? CustomName { get; set; }
    public int BackupEvent { get; set; }
    public DateTime EventDateTimeUtc { get; set; }
}
