// Stand-in for the web API's data: the online trial folders of the tiers, the SaaS demo articles and
// desktop trial sheets, and the trial versions partners opened for their customers and prospects.
using Discovery.Dto.CustomerManagement;
using Discovery.Dto.TrialVersions;

namespace DiscoveryServer.Store;

public partial class SeedData
{
    public List<StoredTrialFolder> TrialFolders { get; set; } = new();
    public List<SaasDemoArticleAvailableDto> SaasDemoArticles { get; set; } = new();
    public List<DesktopDemoAvailableArticleDto> DesktopDemoArticles { get; set; } = new();
    public List<StoredPartnerTrial> PartnerTrials { get; set; } = new();
}

/// <summary>A trial version (SaaS demo or desktop trial) that a partner opened for a customer or a prospect.</summary>
public class StoredPartnerTrial
{
    public string PartnerPcfCode { get; set; } = "";
    public bool IsSaas { get; set; }
    public string? ArtCode { get; set; }
    public CustomerManagementDetailTrialVersionDto Trial { get; set; } = new();
}

/// <summary>
/// An online trial folder of a tier. A deleted one stays in the store (Deleted), so that its
/// article is not offered again: a trial is had once per article and is never extended.
/// </summary>
public class StoredTrialFolder
{
    public string PcfCode { get; set; } = "";
    public bool Deleted { get; set; }
    public TrialVersionsOnLineDto Folder { get; set; } = new();
}
