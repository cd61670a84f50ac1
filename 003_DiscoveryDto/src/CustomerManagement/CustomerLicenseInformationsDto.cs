namespace Discovery.Dto.CustomerManagement;

/// <summary>
/// One licence of a customer with the reseller on its service, if any.
/// </summary>
public class CustomerLicenseInformationsDto
{
    public int LicenseNumber { get; set; }
    public string? SoftwareName { get; set; }
    public string? SoftwareCountryCode { get; set; }
    public string? RvdEmail { get; set; }
    public string? RvdPcfCode { get; set; }
    public string? RvdCompanyName { get; set; }
}
