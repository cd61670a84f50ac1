// Stand-in for the web API's database: the technical support area (licences found by the activation wizard and the code of the day, tiers and contacts it creates).
using Discovery.Dto.Saas;
using Privivan.Authentification.Dtos;
using Privivan.WebApi.Si.Dto.Contacts;
using Privivan.WebApi.Si.Dto.Tiers;

namespace DiscoveryServer.Store;

public partial class DataStore
{
    /// <summary>The tier itself, or the expert or reseller that manages it.</summary>
    public bool Manages(StoredUser caller, string? pcfCode)
        => SameTier(caller.User.PcfCode, pcfCode) || SameTier(FindTier(pcfCode)?.ExpertPcfCode, caller.User.PcfCode);

    /// <summary>The licences a tier may look up: its own, those it sold, those of the tiers it manages.</summary>
    public IEnumerable<StoredActivationLicence> ActivationLicencesOf(string? pcfCode)
        => Data.ActivationLicences.Where(l => SameTier(l.PcfRvd, pcfCode) || SameTier(l.PcfCode, pcfCode) || SameTier(FindTier(l.PcfCode)?.ExpertPcfCode, pcfCode));

    /// <summary>A new client tier, managed by the creator's tier, with a code of the ACT series.</summary>
    public TiersDto CreateActivationTier(CreateTiersDto dto, string creatorPcfCode)
    {
        var code = $"ACT{Tiers.Count(t => t.Tier.PcfCode?.StartsWith("ACT") == true) + 1:000}";
        Tiers.Add(new StoredTier
        {
            TierType = TierType.Client,
            ExpertPcfCode = creatorPcfCode,
            Tier = new DiscoveryTiersDto { PcfCode = code, PcfRs = dto.PcfRs?.Trim(), PcfType = "CLI" },
        });
        return new TiersDto { PcfCode = code, TypeTier = dto.PcfType, RaisonSociale = dto.PcfRs?.Trim() };
    }

    /// <summary>A contact of any tier by its e-mail, with its tier's name and first address; null when none.</summary>
    public ContactActivationDto? FindActivationContact(string email)
    {
        var contact = Tiers.SelectMany(t => t.Tier.Contacts).FirstOrDefault(c => string.Equals(c.Email, email, StringComparison.OrdinalIgnoreCase));
        if (contact is null)
        {
            return null;
        }

        var address = AddressesOf(contact.PcfCode).FirstOrDefault();
        return new ContactActivationDto
        {
            ContactId = contact.ContactId, PcfCode = contact.PcfCode, Civilite = contact.Civilite, Prenom = contact.Prenom,
            Nom = contact.Nom, Email = contact.Email, TelB = contact.TelB, TelM = contact.TelM,
            RaisonSociale = FindTier(contact.PcfCode)?.Tier.PcfRs, Rue = address?.AdrRue, Complement = address?.AdrComp,
            Batiment = address?.AdrBatiment, CodePostal = address?.AdrCp, Ville = address?.AdrVille, CodePays = address?.PayCode,
        };
    }
}
