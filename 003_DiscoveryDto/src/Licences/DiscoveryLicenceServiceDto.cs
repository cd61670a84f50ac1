namespace Discovery.Dto.Licences;

/// <summary>
/// A service attached to a licence, with the dates it starts (ServDeb) and ends (ServFin).
/// </summary>
public class DiscoveryLicenceServiceDto
{
    public int LicNumero { get; set; }
    public int ServId { get; set; }
    public int ServNum { get; set; }
    public DateTime? ServDeb { get; set; }
    public DateTime? ServFin { get; set; }
}
