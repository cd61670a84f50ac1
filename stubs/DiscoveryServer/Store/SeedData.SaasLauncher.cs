// Stand-in for the web API's data: the SaaS launcher's favourite folders of each login and the folders opened.
namespace DiscoveryServer.Store;

public partial class SeedData
{
    public List<StoredSaasFavorite> SaasFavorites { get; set; } = new();
    public List<StoredSaasLaunch> SaasLaunches { get; set; } = new();
}

/// <summary>A folder that a user (by their SaaS login, their e-mail here) marked as a favourite.</summary>
public class StoredSaasFavorite
{
    public string Login { get; set; } = "";
    public int FolderId { get; set; }
}

/// <summary>A folder that a user opened in the online software from the launcher.</summary>
public class StoredSaasLaunch
{
    public int FolderId { get; set; }
    public string Email { get; set; } = "";
    public DateTime OpenedAt { get; set; }
}
