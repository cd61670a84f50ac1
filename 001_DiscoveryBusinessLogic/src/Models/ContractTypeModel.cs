namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A type of contract (service) that the customer list can be filtered on.
/// </summary>
public class ContractTypeModel
{
    public string? ContractTypeCode { get; set; }
    public string? ContractTypeLabel { get; set; }
}
