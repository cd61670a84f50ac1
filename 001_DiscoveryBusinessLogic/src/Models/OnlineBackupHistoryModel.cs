namespace Discovery.BusinessLogic.Models;

/// <summary>
/// One event of the online backup history (backup made, downloaded, deleted…).
/// BackupEventAsString and the Filter* dates only hold the grid's filter values.
/// </summary>
public class OnlineBackupHistoryModel
{
    public int Id { get; set; }
    public int LicenceNumber { get; set; }
    public string? ApplicationName { get; set; }
    public string? Title { get; set; }
    public string? CustomName { get; set; }
    public BackupEvent BackupEvent { get; set; }
    public DateTime EventDateTimeUtc { get; set; }
    public string? BackupEventAsString { get; set; }
    public DateTime FilterStartDateTimeLocal { get; set; }
    public DateTime FilterEndDateTimeLocal { get; set; }
}
