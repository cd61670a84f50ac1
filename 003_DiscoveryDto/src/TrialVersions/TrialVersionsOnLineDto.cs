namespace Discovery.Dto.TrialVersions;

/// <summary>
/// An online (SaaS) trial folder of a tier, with its validity dates in UTC.
/// </summary>
public class TrialVersionsOnLineDto
{
    public int FolderId { get; set; }
    public string? FolderName { get; set; }
    public string? ApplicationName { get; set; }
    public string? ArticleCode { get; set; }
    public string? ArticleShortName { get; set; }
    public DateTime StartDateUtc { get; set; }
    public DateTime EndDateUtc { get; set; }

    /// <summary>
    /// Email of the contact the trial folder is attached to.
    /// </summary>
    public string? AttachedContactEmail { get; set; }
}
