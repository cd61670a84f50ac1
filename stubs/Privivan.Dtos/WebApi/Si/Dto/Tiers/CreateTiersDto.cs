// Replaces CreateTiersDto of the maker's Privivan.WebApi.Si.Dto.Tiers contract library.
namespace Privivan.WebApi.Si.Dto.Tiers;

/// <summary>Creates a tiers (company) record, e.g. PcfType "C", PcfOrigine "ACT", PcfPartOuSoc "SOC".</summary>
public class CreateTiersDto
{
    public string? PcfCreator { get; set; }
    public string? PcfOrigine { get; set; }
    public string? PcfPartOuSoc { get; set; }
    /// <summary>Company name.</summary>
    public string? PcfRs { get; set; }
    public string? PcfType { get; set; }
}
