namespace Discovery.BusinessLogic.Models;

/// <summary>
/// One downloadable version of a software: its version number, its release date, the vintage
/// (millésime) it belongs to, its installer and its release notes.
/// </summary>
public class SoftwareVersionModel
{
    public string? ArticleVersion { get; set; }
    public DateTime ArticleReleaseDate { get; set; }
    public int Millesim { get; set; }
    public string? InstallerUrl { get; set; }
    public string? ReadmeUrl { get; set; }
}
