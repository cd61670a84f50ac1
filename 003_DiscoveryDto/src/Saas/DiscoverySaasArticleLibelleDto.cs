namespace Discovery.Dto.Saas;

/// <summary>
/// A SaaS article with its label and short name, and the ids that link it to its partner.
/// </summary>
public class DiscoverySaasArticleLibelleDto
{
    public string? ArticleLibelle { get; set; }
    public string? ArticleShortname { get; set; }
    public string? LaId { get; set; }
    public string? PaId { get; set; }
}
