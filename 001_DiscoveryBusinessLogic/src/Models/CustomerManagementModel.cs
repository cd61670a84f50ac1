namespace Discovery.BusinessLogic.Models;

/// <summary>
/// One customer of the partner (reseller or expert) in the customer list, with its licences
/// (Detail). Software, LicenceNumberAsString and ContractStateAsString are the text forms the
/// grid filters on; the grid's filter context writes them on its own instance.
/// </summary>
public class CustomerManagementModel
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
    public ContractState ContractState { get; set; }
    public string? Software { get; set; }
    public string? LicenceNumberAsString { get; set; }
    public string? ContractStateAsString { get; set; }
    public List<CustomerManagementDetailModel> Detail { get; set; } = new();

    /// <summary>
    /// What the detail page needs to mail a download link to this customer; never null.
    /// </summary>
    public CustomerManagementSendDownloadLinkModel SendDownloadLinkData { get; set; } = new();
}
