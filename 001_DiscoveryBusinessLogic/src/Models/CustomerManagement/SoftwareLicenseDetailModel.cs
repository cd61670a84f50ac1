namespace Discovery.BusinessLogic.Models.CustomerManagement;

/// <summary>
/// One licence of a customer, with the reseller on its service if any. Checked tells whether it
/// is ticked in a termination request.
/// </summary>
public class SoftwareLicenseDetailModel
{
    public int LicenseNumber { get; set; }
    public string? SoftwareName { get; set; }
    public string? SoftwareCountryCode { get; set; }
    public bool? Checked { get; set; }
    public string? RvdEmail { get; set; }
    public string? RvdPcfCode { get; set; }
    public string? RvdCompanyName { get; set; }
}
