namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A licence of a tier: its article, validity, seat counts, folders and services.
/// </summary>
public class LicenceModel
{
    public int LicNumero { get; set; }
    public string? PcfCode { get; set; }
    public string? Artcode { get; set; }

    /// <summary>
    /// Label of the licence's article.
    /// </summary>
    public string? ArtLib { get; set; }
    public ArticleModel? Article { get; set; }

    /// <summary>
    /// "P" (prescriber), "N" (client) or "M" (mixed).
    /// </summary>
    public string? LicUse { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public bool IsRenewAutomaticaly { get; set; }
    public int NbrsFolders { get; set; }
    public int NbrsUsers { get; set; }
    public List<FolderModel> Folders { get; set; } = new();
    public List<LicenceServiceModel> Services { get; set; } = new();
}
