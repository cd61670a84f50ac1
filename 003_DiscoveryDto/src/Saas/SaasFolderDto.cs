namespace Discovery.Dto.Saas;

/// <summary>
/// Server-side shape of a folder in the client and expert folder lists; its property names are
/// the field names that those lists sort and filter on.
/// </summary>
public class SaasFolderDto
{
    public string? FolderLabel { get; set; }
    public string? ArticleLabel { get; set; }
    public int NbCollabsAttached { get; set; }

    /// <summary>
    /// "P" (prescriber), "N" (client) or "M" (mixed).
    /// </summary>
    public string? LicUse { get; set; }
}
