namespace Discovery.Dto.Models;

/// <summary>
/// Server-side shape of a tier in the paginated client lists; its property names are the field
/// names that the list's filters and sorts use.
/// </summary>
public class TiersDto
{
    public string? PcfCode { get; set; }
    public string? CompanyName { get; set; }
    public int LicenceNumber { get; set; }
}
