namespace Discovery.BusinessLogic.Models;

/// <summary>
/// An online (SaaS) trial folder of a tier, with its validity dates in UTC and its pending work.
/// </summary>
public class TrialVersionsOnLineModel
{
    /// <summary>
    /// Id of the trial folder.
    /// </summary>
    public int Id { get; set; }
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
    public bool IsCreating { get; set; }
    public bool IsDeleting { get; set; }
    public bool IsContactAttachmentPending { get; set; }

    /// <summary>
    /// The four ...DateLocal values hold the From and To bounds that the list's date filters set
    /// for StartDateUtc and EndDateUtc; DateTime.MinValue means unset.
    /// </summary>
    public DateTime StartStartDateLocal { get; set; }
    public DateTime StartEndDateLocal { get; set; }
    public DateTime EndStartDateLocal { get; set; }
    public DateTime EndEndDateLocal { get; set; }
}
