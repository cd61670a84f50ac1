namespace Discovery.Dto.Www;

/// <summary>
/// A folder of a licence, as the web-side listing sends it.
/// </summary>
public class DiscoveryWwwDossierDto
{
    public int Id { get; set; }
    public string? Label { get; set; }
    public string? PcfCode { get; set; }
    public string? ArticleCode { get; set; }
    public string? DossierType { get; set; }
    public DateTime? DateExpireLocal { get; set; }
    public int UsersAttachedCount { get; set; }
}
