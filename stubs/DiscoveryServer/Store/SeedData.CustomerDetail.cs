// Stand-in for the web API's data: what the customer detail shows beyond the customer list (the
// licences of the Silver range and the address and primary contact of a few customers).
using Discovery.Dto.CustomerManagement;

namespace DiscoveryServer.Store;

public partial class SeedData
{
    /// <summary>Licence numbers of the Silver range: their reseller may stop new versions from being downloaded.</summary>
    public List<int> SilverLicences { get; set; } = new();

    public List<StoredCustomerInformations> CustomerInformations { get; set; } = new();
}

/// <summary>The informations tab of a customer; customers without one show what the list knows of them.</summary>
public class StoredCustomerInformations
{
    public string PcfCode { get; set; } = "";
    public CustomerManagementDetailInformationsDto Informations { get; set; } = new();
}
