// Stand-in for the web API's data: the online trial folders of the tiers and the SaaS demo articles.
using Discovery.Dto.TrialVersions;

namespace DiscoveryServer.Store;

public partial class SeedData
{
    public List<StoredTrialFolder> TrialFolders { get; set; } = new();
    public List<SaasDemoArticleAvailableDto> SaasDemoArticles { get; set; } = new();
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
