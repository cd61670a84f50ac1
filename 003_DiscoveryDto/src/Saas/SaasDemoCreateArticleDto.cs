namespace Discovery.Dto.Saas;

/// <summary>
/// Asks for a SaaS trial folder of an article for a tier.
/// </summary>
public class SaasDemoCreateArticleDto
{
    public string? ArticleCode { get; set; }
    public string? FolderName { get; set; }
    public string? PcfCode { get; set; }
    public DiscoverySaasUserDto? UserConnected { get; set; }
}
