// Stand-in for the web API's data: the customers of the partner tiers (experts, resellers) with their
// licences, the filter lists of the customer list and the termination requests it records.
using Discovery.Dto;
using Discovery.Dto.CustomerManagement;
using Discovery.Dto.SoftwareAndServices;

namespace DiscoveryServer.Store;

public partial class SeedData
{
    public List<StoredCustomer> Customers { get; set; } = new();
    public List<ContractTypeDTO> ContractTypes { get; set; } = new();
    public List<FunctionalLevelDto> FunctionalLevels { get; set; } = new();
    public List<ManageSoftwareDto> TerminationRequests { get; set; } = new();
}

/// <summary>
/// A customer of a partner tier: the row of the customer list (Customer, whose licence columns are
/// filled from Licences when sent) and its licences. The customer detail reads the same records.
/// </summary>
public class StoredCustomer
{
    public string PartnerPcfCode { get; set; } = "";
    public CustomerManagementDto Customer { get; set; } = new();
    public List<StoredCustomerLicence> Licences { get; set; } = new();
}

/// <summary>A licence as the list sends it, with what the list filters on and whether new versions may be downloaded.</summary>
public class StoredCustomerLicence : CustomerManagementDetailDto
{
    /// <summary>Code of a <see cref="SeedData.ContractTypes"/> entry (the service id); ASSTAC renews tacitly.</summary>
    public string? ContractType { get; set; }

    public string? FunctionalLevel { get; set; }

    public bool HasNewVersionDownloadLock { get; set; }
}
