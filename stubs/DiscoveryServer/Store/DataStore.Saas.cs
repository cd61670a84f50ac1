// Stand-in for the web API's database: the SaaS folders, the licences they stand on and who may manage them.
using Discovery.Dto.Licences;
using Discovery.Dto.Saas;
using Discovery.Dto.Www;

namespace DiscoveryServer.Store;

public partial class DataStore
{
    /// <summary>A licence holds at most this many SaaS folders.</summary>
    public const int MaxSaasFoldersPerLicence = 3;

    public List<StoredSaasFolder> SaasFolders => Data.SaasFolders;

    /// <summary>The licence of that number and the tier that holds it.</summary>
    public (StoredTier Tier, DiscoveryLicencesDto Licence)? FindLicence(int licenceNumber)
        => Tiers.SelectMany(t => t.Tier.Licences.Select(l => (t, l))).FirstOrDefault(x => x.l.LicNumero == licenceNumber) is ({ } tier, { } licence)
            ? (tier, licence) : null;

    /// <summary>True when the user belongs to the tier or to the expert or reseller that manages it.</summary>
    public bool CanManageSaasTier(StoredUser? user, string? pcfCode)
        => user is not null && (SameTier(user.User.PcfCode, pcfCode) || SameTier(FindTier(pcfCode)?.ExpertPcfCode, user.User.PcfCode));

    public bool IsSaasLicenceFull(int licenceNumber)
        => SaasFolders.Count(f => f.LicenceNumber == licenceNumber) >= MaxSaasFoldersPerLicence;

    /// <summary>True when the tier has a SaaS folder of that name (case and outer spaces ignored).</summary>
    public bool SaasFolderExists(string? pcfCode, string? name)
        => SaasFolders.Any(f => SameTier(f.PcfCode, pcfCode) && string.Equals(f.Name.Trim(), name?.Trim(), StringComparison.OrdinalIgnoreCase));

    /// <summary>A folder the tier's expert creates on a mixed licence is the expert's, one the tier creates is its own.</summary>
    public StoredSaasFolder AddSaasFolder(string pcfCode, int licenceNumber, string name, StoredUser user)
    {
        var folder = new StoredSaasFolder
        {
            Id = SaasFolders.Select(f => f.Id).DefaultIfEmpty(7000).Max() + 1,
            Name = name.Trim(),
            PcfCode = pcfCode,
            LicenceNumber = licenceNumber,
            LicUse = FindLicence(licenceNumber)?.Licence.LicUse == "M" ? (SameTier(user.User.PcfCode, pcfCode) ? "N" : "P") : null,
            ContactEmails = user.User.Email is { } email ? new() { email } : new(),
        };
        SaasFolders.Add(folder);
        return folder;
    }

    /// <summary>The e-mails of the contacts and users of a tier.</summary>
    public IEnumerable<string> EmailsOfTier(string? pcfCode)
        => (FindTier(pcfCode)?.Tier.Contacts.Select(c => c.Email) ?? Enumerable.Empty<string?>())
            .Concat(Users.Where(u => SameTier(u.User.PcfCode, pcfCode)).Select(u => u.User.Email))
            .OfType<string>();

    /// <summary>A folder as the folder lists send it; the licence gives its article, use and end.</summary>
    public DiscoveryFilteredSaasDossierDto ToDto(StoredSaasFolder folder)
    {
        var licence = FindLicence(folder.LicenceNumber)?.Licence;
        return new DiscoveryFilteredSaasDossierDto
        {
            FolderId = folder.Id,
            FolderLabel = folder.Name,
            ArticleLabel = licence?.ArtCode,
            ArticleCode = licence?.ArtCode,
            ArticleShortname = licence?.ArtCode,
            LicenceNumber = folder.LicenceNumber.ToString(),
            LicUse = folder.LicUse ?? licence?.LicUse,
            LicenceStatus = DiscoverySaasLicenceStatus.Ok,
            ExpirationDate = LicenceEnd(licence),
            NbCollabsAttached = folder.ContactEmails.Count,
            PcfCode = folder.PcfCode,
            CompanyName = FindTier(folder.PcfCode)?.Tier.PcfRs,
        };
    }

    /// <summary>A licence as the SaaS licence lists send it.</summary>
    public DiscoveryWwwLicenceDto ToWwwDto(DiscoveryLicencesDto licence) => new()
    {
        LicenceNumero = licence.LicNumero,
        LicenceName = licence.LicNumero.ToString(),
        PcfCode = licence.PcfCode,
        ArticleCode = licence.ArtCode,
        ArticleLabel = licence.ArtCode,
        ManagementType = licence.LicUse,
        ExpireDateLocal = LicenceEnd(licence),
        LicenceFoldersCount = SaasFolders.Count(f => f.LicenceNumber == licence.LicNumero),
    };

    /// <summary>A client of an expert or reseller in the SaaS console, on one of its licences.</summary>
    public DiscoverySaasClientDto ToSaasClientDto(StoredTier client, int licenceNumber)
    {
        var manager = FindTier(client.ExpertPcfCode);
        return new DiscoverySaasClientDto
        {
            CompanyName = client.Tier.PcfRs,
            PcfCode = client.Tier.PcfCode,
            ManagementType = Api.TierEndpoints.ManagementType(client.SaasType),
            ExpertCompanyName = manager?.Tier.PcfRs,
            ExpertPcfCode = manager?.Tier.PcfCode,
            LicenceNumber = licenceNumber,
            HasClientRvdServiceExpired = LicenceEnd(FindLicence(licenceNumber)?.Licence) < DateTime.Now,
        };
    }

    private static DateTime? LicenceEnd(DiscoveryLicencesDto? licence)
        => licence?.LicencesServices.Max(s => s.ServFin);
}
