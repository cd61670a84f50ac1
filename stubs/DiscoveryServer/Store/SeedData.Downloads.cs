// Stand-in for the web API's data: the software versions of the download page, and the download links handed out.
using Discovery.Dto.Softwares;

namespace DiscoveryServer.Store;

public partial class SeedData
{
    /// <summary>Each software with its versions, newest first (as the page reads them).</summary>
    public List<SoftwaresDto> DownloadableSoftwares { get; set; } = new();

    public List<StoredDownloadLink> DownloadLinks { get; set; } = new();
}

/// <summary>A link handed to a user for one file of a version (installer or release notes), and when it was fetched.</summary>
public class StoredDownloadLink
{
    public string Key { get; set; } = "";
    public string File { get; set; } = "";
    public string? Email { get; set; }
    public DateTime IssuedAt { get; set; }
    public List<DateTime> Downloads { get; set; } = new();
}
