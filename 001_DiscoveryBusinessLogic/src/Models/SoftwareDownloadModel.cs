namespace Discovery.BusinessLogic.Models;

/// <summary>
/// The installed version and the latest available version of a licence's software (a zero
/// LastAvailableFicheTechniqueMaitreId means no newer one), with their installer and
/// release-notes links and the reseller to call for the download.
/// </summary>
public class SoftwareDownloadModel
{
    public int LastInstalledFicheTechniqueMaitreId { get; set; }
    public string? LastInstalledVersion { get; set; }
    public DateTime? LastInstalledReleaseDate { get; set; }
    public string? LastInstalledInstallerUrl { get; set; }
    public string? LastInstalledReadmeUrl { get; set; }
    public int LastAvailableFicheTechniqueMaitreId { get; set; }
    public string? LastAvailableArticleVersion { get; set; }
    public DateTime? LastAvailableArticleReleaseDate { get; set; }
    public string? LastAvailableInstallerUrl { get; set; }
    public string? LastAvailableReadmeUrl { get; set; }
    public string? RetailerPhone { get; set; }
    public string? RetailerCompanyName { get; set; }
    public bool HasDownloadService { get; set; }

    /// <summary>
    /// The software and all its downloadable versions, newest first; the download page sorts and
    /// filters the server's list on these names.
    /// </summary>
    public string? SoftwareLabel { get; set; }
    public string? Shortname { get; set; }
    public string? Technologie { get; set; }
    public bool IsAddon { get; set; }
    public List<SoftwareVersionModel> DownloadSoftware { get; set; } = new();
    public SoftwareVersionModel? LastDownloadSoftware => DownloadSoftware.FirstOrDefault();
}
