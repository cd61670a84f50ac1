namespace Discovery.Dto.Saas;

/// <summary>
/// A SaaS folder to open or to attach contacts to. License is null for a demo folder.
/// </summary>
public class DiscoverySaasDossierDto
{
    public int DosId { get; set; }
    public string? DosLibelle { get; set; }
    public string? ArtShortname { get; set; }
    public string? ArtCode { get; set; }
    public int? License { get; set; }
    public string? PcfCode { get; set; }
    public DiscoverySaasContactDto[] Contacts { get; set; } = Array.Empty<DiscoverySaasContactDto>();
}
