namespace Discovery.BusinessLogic.Models;

/// <summary>
/// Details of one SaaS folder and of the licence that holds it. Null seat counts mean unlimited.
/// </summary>
public class FolderDetailsModel
{
    public int FolderId { get; set; }
    public string? FolderLabel { get; set; }
    public string? FolderType { get; set; }
    public string? ArticleLabel { get; set; }
    public string? CompanyName { get; set; }
    public string? PcfCode { get; set; }
    public DateTime? ExpirationDate { get; set; }
    public int? License { get; set; }
    public int? LicFolderNumber { get; set; }
    public int? LicUserNumber { get; set; }

    /// <summary>
    /// "P" (prescriber), "N" (client) or "M" (mixed); empty until the folder is read (the view compares it at once).
    /// </summary>
    public string ManagementType { get; set; } = string.Empty;
    public bool HasExpertOnFolder { get; set; }
}
