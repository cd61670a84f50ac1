namespace Discovery.Dto.Licences;

/// <summary>
/// A licence of a tier: its number, its article, how it is managed and its services.
/// </summary>
public class DiscoveryLicencesDto
{
    public int LicNumero { get; set; }
    public string? PcfCode { get; set; }
    public string? ArtCode { get; set; }
    public DiscoveryArticleDto? Article { get; set; }

    /// <summary>
    /// "P" (prescriber), "N" (client) or "M" (mixed).
    /// </summary>
    public string? LicUse { get; set; }
    public List<DiscoveryLicenceServiceDto> LicencesServices { get; set; } = new();
}
