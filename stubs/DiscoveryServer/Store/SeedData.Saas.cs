// Stand-in for the web API's data: the SaaS folders of the tiers (SaaS console, launcher, collaborator assignments).
namespace DiscoveryServer.Store;

public partial class SeedData
{
    public List<StoredSaasFolder> SaasFolders { get; set; } = new();
}

/// <summary>A SaaS folder on one licence of a tier, and the e-mails of the contacts assigned to it.</summary>
public class StoredSaasFolder
{
    public int Id { get; set; }
    public string Name { get; set; } = "";

    /// <summary>The tier (client) that owns the folder.</summary>
    public string PcfCode { get; set; } = "";
    public int LicenceNumber { get; set; }

    /// <summary>On a mixed ("M") licence, who manages the folder: "P" the expert, "N" the client; else the licence's use.</summary>
    public string? LicUse { get; set; }
    public List<string> ContactEmails { get; set; } = new();
}
