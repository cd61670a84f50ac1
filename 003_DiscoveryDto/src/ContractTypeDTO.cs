namespace Discovery.Dto;

/// <summary>
/// A type of contract (service) that the customer list can be filtered on; the code is the
/// service id.
/// </summary>
public class ContractTypeDTO
{
    public string? ContractTypeCode { get; set; }
    public string? ContractTypeLabel { get; set; }
}
