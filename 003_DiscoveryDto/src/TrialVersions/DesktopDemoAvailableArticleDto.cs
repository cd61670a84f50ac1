namespace Discovery.Dto.TrialVersions;

/// <summary>
/// A desktop article that can be downloaded as a trial version, with its technical sheet.
/// </summary>
public class DesktopDemoAvailableArticleDto
{
    public string? ArtCode { get; set; }
    public string? Label { get; set; }
    public string? Shortname { get; set; }
    public int FicheTechniqueId { get; set; }
}
