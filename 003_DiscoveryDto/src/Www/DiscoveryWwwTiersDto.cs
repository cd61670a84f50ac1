namespace Discovery.Dto.Www;

/// <summary>
/// A client tier of an expert, with its licences, as the web-side listing sends it.
/// </summary>
public class DiscoveryWwwTiersDto
{
    public string? PcfCode { get; set; }
    public string? RaisonSociale { get; set; }
    public List<DiscoveryWwwLicenceDto> Licences { get; set; } = new();
}
