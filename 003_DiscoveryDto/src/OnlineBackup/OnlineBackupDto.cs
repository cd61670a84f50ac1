namespace Discovery.Dto.OnlineBackup;

/// <summary>
/// A backup file of an application, kept online for the account. CustomName is the name the
/// user gave it; Size is in bytes.
/// </summary>
public class OnlineBackupDto
{
    public int Id { get; set; }
    public int LicenceNumber { get; set; }
    public string? ApplicationName { get; set; }
    public string? Title { get; set; }
    public string? CustomName { get; set; }
    public string? FileName { get; set; }
    public string? SoftwareVersion { get; set; }
    public long Size { get; set; }
    public DateTime CreatedDateTimeUtc { get; set; }
}
