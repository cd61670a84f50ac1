// Stand-in for the web API's database: the demo-download links and their clicks.
namespace DiscoveryServer.Store;

public partial class DataStore
{
    public List<StoredDemoLink> DemoLinks => Data.DemoLinks;

    /// <summary>The link mailed to that address under that hash, null when none (call under Sync).</summary>
    public StoredDemoLink? FindDemoLink(string? email, string? demoHash)
        => DemoLinks.FirstOrDefault(l => string.Equals(l.Email, email, StringComparison.OrdinalIgnoreCase) && l.DemoHash == demoHash);
}
