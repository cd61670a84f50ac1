namespace Discovery.Dto.CustomerManagement;

/// <summary>
/// A customer, with or without licences, as needed to file a request on its behalf: its
/// primary contact, the expert (EC) who administers it and its licences.
/// </summary>
public class CustomerWithSoftwareLicenseInformationsDto
{
    public string? PcfCode { get; set; }
    public string? CompanyName { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? PhoneNumber { get; set; }
    public string? ClientEmail { get; set; }
    public int TierType { get; set; }
    public string? EcEmail { get; set; }
    public string? EcPcfCode { get; set; }
    public string? EcCompanyName { get; set; }
    public List<CustomerLicenseInformationsDto> Licenses { get; set; } = new();
}
