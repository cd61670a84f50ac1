namespace Discovery.Dto.Pays;

/// <summary>
/// A country: its code and its name.
/// </summary>
public class DiscoveryPaysDto
{
    public string? PayCode { get; set; }
    public string? PayNom { get; set; }
}
