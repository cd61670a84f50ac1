// Stand-in for the web API's data: the shape of Data/seed.json, read once at start.
using Discovery.Dto.Cms;
using Discovery.Dto.Saas;
using Privivan.Authentification.Dtos;
using Privivan.Authentification.Dtos.Users;

namespace DiscoveryServer.Store;

/// <summary>
/// Everything the server knows at start. Each area's lists stand in a partial file of its own
/// (SeedData.Area.cs) and their arrays in Data/seed.area.json.
/// </summary>
public partial class SeedData
{
    public List<StoredTier> Tiers { get; set; } = new();
    public List<StoredUser> Users { get; set; } = new();
    public List<StoredArticle> Articles { get; set; } = new();
}

/// <summary>
/// A tier as the web API returns it (Tier, with its contacts and licences) and what the sign-in
/// service tells about it in the claims.
/// </summary>
public class StoredTier
{
    public TierType TierType { get; set; }

    /// <summary>SaaS code of the tier (CAU, CAD, CMI, RVD, PRE, XPRE…), null when it has none.</summary>
    public string? SaasType { get; set; }

    public bool HasHubbixAccess { get; set; }
    public bool HasHorizonAccess { get; set; }
    public bool HasBackupService { get; set; }

    /// <summary>The expert or reseller tier that manages this client in the SaaS console, if any.</summary>
    public string? ExpertPcfCode { get; set; }

    public DiscoveryTiersDto Tier { get; set; } = new();
}

/// <summary>A sign-in account: the user of the web API and the password of the sign-in form.</summary>
public class StoredUser
{
    public string Password { get; set; } = "";

    /// <summary>Names, e-mail and phones left empty here are taken from the tier's contact.</summary>
    public UserDto User { get; set; } = new();
}

/// <summary>
/// A CMS article and the two URL parts that find it. TierTypes, when not empty, are the only kinds
/// of tier allowed to read it (others get 403).
/// </summary>
public class StoredArticle
{
    public string CatUrl { get; set; } = "";
    public string ArtUrl { get; set; } = "";
    public List<TierType> TierTypes { get; set; } = new();
    public DiscoveryArticleCmsDto Article { get; set; } = new();
}
