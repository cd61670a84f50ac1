// Stand-in for the web API's database: the online trial folders, the SaaS demo articles and the desktop trial sheets.
using Discovery.Dto.TrialVersions;

namespace DiscoveryServer.Store;

public partial class DataStore
{
    /// <summary>A trial folder ends this many days after it was created; nothing changes it later.</summary>
    public const int TrialDays = 30;

    public List<StoredTrialFolder> TrialFolders => Data.TrialFolders;

    /// <summary>The tier's trial folders that are not deleted.</summary>
    public IEnumerable<StoredTrialFolder> TrialFoldersOf(string? pcfCode)
        => TrialFolders.Where(f => !f.Deleted && string.Equals(f.PcfCode, pcfCode, StringComparison.OrdinalIgnoreCase));

    /// <summary>The demo articles of a country (all when null) that the tier never had a trial of, deleted or not, nor its partner for it.</summary>
    public IEnumerable<SaasDemoArticleAvailableDto> AvailableSaasDemoArticles(string? pcfCode, string? countryCode)
        => Data.SaasDemoArticles
            .Where(a => string.IsNullOrEmpty(countryCode) || string.Equals(a.CountryCode, countryCode, StringComparison.OrdinalIgnoreCase))
            .Where(a => !TrialFolders.Any(f => f.Folder.ArticleCode == a.ArtCode && string.Equals(f.PcfCode, pcfCode, StringComparison.OrdinalIgnoreCase)))
            .Where(a => !CustomerTrialsOf(pcfCode).Any(t => t.IsSaas && t.ArtCode == a.ArtCode));

    /// <summary>The desktop trial sheets that no partner opened for the customer.</summary>
    public IEnumerable<DesktopDemoAvailableArticleDto> AvailableDesktopDemoArticles(string? pcfCode)
        => Data.DesktopDemoArticles.Where(a => !CustomerTrialsOf(pcfCode).Any(t => !t.IsSaas && t.ArtCode == a.ArtCode));

    /// <summary>True when the tier has a trial folder of that name (case and outer spaces ignored).</summary>
    public bool TrialFolderExists(string? pcfCode, string? folderName)
        => TrialFoldersOf(pcfCode).Any(f => string.Equals(f.Folder.FolderName?.Trim(), folderName?.Trim(), StringComparison.OrdinalIgnoreCase));

    /// <summary>A new trial folder of the article, from now to <see cref="TrialDays"/> days on.</summary>
    public TrialVersionsOnLineDto AddTrialFolder(string pcfCode, string email, SaasDemoArticleAvailableDto article, string folderName)
    {
        var now = DateTime.UtcNow;
        var folder = new TrialVersionsOnLineDto
        {
            FolderId = TrialFolders.Select(f => f.Folder.FolderId).DefaultIfEmpty(9000).Max() + 1,
            FolderName = folderName.Trim(),
            ApplicationName = article.Label,
            ArticleCode = article.ArtCode,
            ArticleShortName = article.ShortName,
            StartDateUtc = now,
            EndDateUtc = now.AddDays(TrialDays),
            AttachedContactEmail = email,
        };
        TrialFolders.Add(new StoredTrialFolder { PcfCode = pcfCode, Folder = folder });
        return Copy(folder);
    }
}
