using Discovery.Dto.Saas;

namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A SaaS folder as the console lists and the launcher show it, with the licence that holds it.
/// </summary>
public class SaasFolderModel
{
    /// <summary>
    /// -1 while the folder is still being created.
    /// </summary>
    public int FolderId { get; set; }
    public string? FolderName { get; set; }

    /// <summary>
    /// Label of the folder's software.
    /// </summary>
    public string? ApplicationName { get; set; }
    public string? ArtCode { get; set; }
    public string? ArtShortName { get; set; }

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

    /// <summary>
    /// Whether the row is ticked in the folder list's grid.
    /// </summary>
    public bool Selected { get; set; }
}
