// Stand-in for the web API's data: the SaaS collaborator seats of the tiers and the Citrix session ends asked for.
namespace DiscoveryServer.Store;

public partial class SeedData
{
    public List<StoredSaasSeats> SaasSeats { get; set; } = new();
    public List<StoredCitrixKill> CitrixKills { get; set; } = new();
}

/// <summary>The SaaS collaborator seats of a tier: how many it may give and the e-mails of its users that hold one.</summary>
public class StoredSaasSeats
{
    public string PcfCode { get; set; } = "";
    public int Limit { get; set; }
    public List<string> Emails { get; set; } = new();
}

/// <summary>A request to end a user's remote (Citrix) session; the host program that would end it is not part of this stand-in.</summary>
public class StoredCitrixKill
{
    public string Email { get; set; } = "";
    public string? By { get; set; }
    public DateTime At { get; set; }
}
