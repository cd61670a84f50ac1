namespace Discovery.Dto.SoftwareAndServices;

/// <summary>
/// The installed version and the latest available version of a licence's software, with their
/// installer and release-notes links, and the reseller to call for the download.
/// </summary>
public class MySoftwareDownloadDto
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
}
