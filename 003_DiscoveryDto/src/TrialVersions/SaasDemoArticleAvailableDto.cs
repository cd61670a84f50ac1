namespace Discovery.Dto.TrialVersions;

/// <summary>
/// A SaaS article offered in the online trial creation forms, with the country of its edition.
/// </summary>
public class SaasDemoArticleAvailableDto
{
    public string? ArtCode { get; set; }
    public string? Label { get; set; }
    public string? ShortName { get; set; }

    /// <summary>
    /// Country of the article's edition, e.g. "FR"; "ZW" is listed with the French edition.
    /// </summary>
    public string? CountryCode { get; set; }
}
