namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A software of the download page with its versions, newest first. DownloadSoftwareByYear
/// groups them by vintage (millésime), newest vintage first. IsAddonAsString is IsAddon as text;
/// like DownloadSoftwareFiltre and LastDownloadSoftwareFiltre, the grid's filter context writes it.
/// ShowMoreVersion is the row's "show more" toggle.
/// </summary>
public class SoftwareModel
{
    public string? SoftwareLabel { get; set; }
    public string? Shortname { get; set; }
    public string? Technologie { get; set; }
    public bool IsAddon { get; set; }
    public string? IsAddonAsString { get; set; }
    public string? ImageFile { get; set; }
    public List<SoftwareVersionModel> DownloadSoftware { get; set; } = new();
    public SoftwareVersionModel? LastDownloadSoftware => DownloadSoftware.FirstOrDefault();

    /// <summary>
    /// Vintage of the newest version; 0 without versions.
    /// </summary>
    public int Millesim => LastDownloadSoftware?.Millesim ?? 0;

    public Dictionary<int, List<SoftwareVersionModel>> DownloadSoftwareByYear =>
        DownloadSoftware
            .GroupBy(version => version.Millesim)
            .OrderByDescending(group => group.Key)
            .ToDictionary(group => group.Key, group => group.ToList());

    public string? DownloadSoftwareFiltre { get; set; }
    public string? LastDownloadSoftwareFiltre { get; set; }
    public bool ShowMoreVersion { get; set; }

    /// <summary>
    /// Class of the rows hidden until "show more" is on.
    /// </summary>
    public string ShowMoreVersionClass => ShowMoreVersion ? string.Empty : "hidden";
}
