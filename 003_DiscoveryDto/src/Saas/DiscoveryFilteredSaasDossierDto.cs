namespace Discovery.Dto.Saas;

/// <summary>
/// One row of a paginated SaaS folder list. Its property names are the field names that the
/// list's filters and sorts use; the same shape is posted to ask whether a folder label is
/// already taken for a tier and an article.
/// </summary>
public class DiscoveryFilteredSaasDossierDto
{
    /// <summary>
    /// -1 while the folder is still being created.
    /// </summary>
    public int FolderId { get; set; }
    public string? FolderLabel { get; set; }
    public string? ArticleLabel { get; set; }
    public string? ArticleCode { get; set; }
    public string? ArticleShortname { get; set; }

    /// <summary>
    /// Licence number as text, e.g. "12-345", or "Démo" for a trial folder.
    /// </summary>
    public string? LicenceNumber { get; set; }

    /// <summary>
    /// Management type of the licence: "P" (prescriber), "N" (client) or "M" (mixed).
    /// </summary>
    public string? LicUse { get; set; }
    public DiscoverySaasLicenceStatus? LicenceStatus { get; set; }
    public DateTime? ExpirationDate { get; set; }
    public int NbCollabsAttached { get; set; }
    public string? PcfCode { get; set; }
    public string? CompanyName { get; set; }

    /// <summary>
    /// Login of the signed-in user on the SaaS platform, used to open the folder.
    /// </summary>
    public string? Login { get; set; }
    public bool Favorite { get; set; }
    public bool IsDemo { get; set; }
    public DateTime? LastOpenedFolderDate { get; set; }
    public bool IsInAssociationProcess { get; set; }
    public bool IsInDissociationProcess { get; set; }
}
