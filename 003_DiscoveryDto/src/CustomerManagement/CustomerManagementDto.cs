namespace Discovery.Dto.CustomerManagement;

/// <summary>
/// One customer of the partner (reseller or expert) in the customer list, with its licences
/// (Detail) and the e-mail of its primary contact, where download links are sent.
/// </summary>
public class CustomerManagementDto
{
    public string? PcfCode { get; set; }
    public string? CompanyName { get; set; }
    public string? CityName { get; set; }
    public string? CityZipCode { get; set; }
    public string? SirenNo { get; set; }
    public DateTime? ContractStarAt { get; set; }
    public DateTime? ContractEndAt { get; set; }
    public List<string> ContractNumbers { get; set; } = new();
    public List<string> Subscriptions { get; set; } = new();
    public int LicenseCount { get; set; }
    public int CustomerSelectedItem { get; set; }
    public string? AssignedPartnerName { get; set; }
    public string? LeadUserEmail { get; set; }
    public int LicenceNumber { get; set; }
    public bool HasService { get; set; }
    public DateTime? NextScheduleUtc { get; set; }
    public string? PrimaryContactEmail { get; set; }
    public List<CustomerManagementDetailDto> Detail { get; set; } = new();
}
