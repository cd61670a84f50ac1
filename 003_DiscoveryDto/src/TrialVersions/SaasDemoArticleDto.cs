namespace Discovery.Dto.TrialVersions;

/// <summary>
/// A SaaS article that can be tried online.
/// </summary>
public class SaasDemoArticleDto
{
    public string? ArtCode { get; set; }
    public string? Label { get; set; }
    public string? ShortName { get; set; }
}
