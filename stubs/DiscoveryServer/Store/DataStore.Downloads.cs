// Stand-in for the web API's database: the downloadable software versions and the download links handed out.
using Discovery.Dto.Softwares;

namespace DiscoveryServer.Store;

public partial class DataStore
{
    public List<SoftwaresDto> DownloadableSoftwares => Data.DownloadableSoftwares;

    /// <summary>The software and version that offer the file as installer or release notes, null when none (call under Sync).</summary>
    public (SoftwaresDto Software, SoftwareVersionDto Version)? FindSoftwareFile(string? file)
        => DownloadableSoftwares.SelectMany(s => s.DownloadSoftware.Select(v => (s, v)))
            .Where(p => !string.IsNullOrEmpty(file) && (p.v.InstallerUrl == file || p.v.ReadmeUrl == file))
            .Select(p => ((SoftwaresDto, SoftwareVersionDto)?)p).FirstOrDefault();

    /// <summary>A new link to the file for that user (call under Sync).</summary>
    public StoredDownloadLink AddDownloadLink(string file, string? email)
    {
        var link = new StoredDownloadLink { Key = Guid.NewGuid().ToString("N"), File = file, Email = email, IssuedAt = DateTime.UtcNow };
        Data.DownloadLinks.Add(link);
        return link;
    }

    public StoredDownloadLink? FindDownloadLink(string key) => Data.DownloadLinks.FirstOrDefault(l => l.Key == key);
}
