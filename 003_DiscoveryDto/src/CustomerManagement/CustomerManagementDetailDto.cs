namespace Discovery.Dto.CustomerManagement;

/// <summary>
/// One licence of a customer row of the customer list. HasService and NextScheduleUtc tell
/// the state of its contract: no service, or a service whose next instalment is due then.
/// </summary>
public class CustomerManagementDetailDto
{
    public string? Software { get; set; }
    public string? SoftwareCountryCode { get; set; }
    public int LicenceNumber { get; set; }
    public int MajorVersion { get; set; }
    public int MinorVersion { get; set; }
    public bool HasService { get; set; }
    public DateTime? NextScheduleUtc { get; set; }
}
