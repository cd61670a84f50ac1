namespace Discovery.BusinessLogic.Models;

/// <summary>
/// One licence of a customer row of the customer list, with the state of its contract.
/// </summary>
public class CustomerManagementDetailModel
{
    public string? Software { get; set; }
    public string? SoftwareCountryCode { get; set; }
    public int LicenceNumber { get; set; }
    public int MajorVersion { get; set; }
    public int MinorVersion { get; set; }
    public ContractState ContractState { get; set; }
}
