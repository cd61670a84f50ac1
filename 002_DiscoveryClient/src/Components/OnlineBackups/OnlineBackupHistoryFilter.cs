namespace Discovery.Client.Components.OnlineBackups;

/// <summary>
/// The date range of the backup history filter; the list keeps these values in its filter
/// context under these property names.
/// </summary>
public class OnlineBackupHistoryFilter
{
    public DateTime FilterStartDateTimeLocal { get; set; }
    public DateTime FilterEndDateTimeLocal { get; set; }
}
