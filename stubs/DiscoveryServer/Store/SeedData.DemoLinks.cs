// Stand-in for the web API's data: the demo-download links mailed to customers, and their clicks.
namespace DiscoveryServer.Store;

public partial class SeedData
{
    public List<StoredDemoLink> DemoLinks { get; set; } = new();
}

/// <summary>
/// A demo-download link mailed to one e-mail address, known by its hash. Each accepted click is
/// recorded; a link past ExpiresOn is refused.
/// </summary>
public class StoredDemoLink
{
    public string Email { get; set; } = "";
    public string DemoHash { get; set; } = "";
    public string? ArticleLabel { get; set; }
    public DateTime ExpiresOn { get; set; }
    public List<DateTime> Clicks { get; set; } = new();
}
