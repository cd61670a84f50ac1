// Stand-in for the web API's data: the users area (primary contact of each tier).
namespace DiscoveryServer.Store;

public partial class SeedData
{
    /// <summary>The primary contact chosen for a tier; a tier not listed has its first contact as primary.</summary>
    public List<StoredPrimaryContact> PrimaryContacts { get; set; } = new();
}

public class StoredPrimaryContact
{
    public string PcfCode { get; set; } = "";
    public int ContactId { get; set; }
}
