// Replaces TiersDto of the maker's Privivan.WebApi.Si.Dto.Tiers contract library.
namespace Privivan.WebApi.Si.Dto.Tiers;

/// <summary>A tiers record as the API returns it after creation.</summary>
public class TiersDto
{
    public string? PcfCode { get; set; }
    public string? TypeTier { get; set; }
    public string? RaisonSociale { get; set; }
}
