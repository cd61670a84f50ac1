namespace Discovery.Dto.Saas;

/// <summary>
/// Creates a SaaS folder with a label, for a tier, on one of its licences.
/// </summary>
public class DiscoverySaasCreateDosDto
{
    public string? Label { get; set; }
    public string? PcfCode { get; set; }
    public DiscoverySaasUserDto? UserConnected { get; set; }
    public string? ArticleCode { get; set; }
    public int LicenceNumero { get; set; }
}
