namespace Discovery.BusinessLogic.Models;

/// <summary>
/// Online storage used by the backups of one licence's application, against the space it may
/// use, in bytes.
/// </summary>
public class OnlineBackupFileSizeModel
{
    public int LicenceNumber { get; set; }
    public string? ApplicationName { get; set; }
    public long UsedSpace { get; set; }
    public long TotalSpace { get; set; }
}
