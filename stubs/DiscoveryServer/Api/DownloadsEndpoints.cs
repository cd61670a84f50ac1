// Stand-in for the web API: the software download page (api/v1/softwares/…), read by DownloadSoftwaresService,
// and the file host its download links point to.
using Discovery.BusinessLogic.Services;
using Discovery.Dto.Softwares;
using DiscoveryServer.Store;
using Microsoft.AspNetCore.Mvc;
using Privivan.Common.Paginate;

namespace DiscoveryServer.Api;

/// <summary>
/// Experts and resellers only (as RvdOrExpertPolicy); other users get 403. A download link points
/// to downloads.&lt;host&gt; (a browser takes any *.localhost name for this machine), outside the
/// client's base address as a real file host is, so that the page's navigation loads the file.
/// </summary>
public static class DownloadsEndpoints
{
    /// <summary>Filters on these name the versions (by the version member given): a software passes when one of its versions does.</summary>
    private static readonly Dictionary<string, string> VersionFields = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Millesim"] = nameof(SoftwareVersionDto.Millesim),
        ["DownloadSoftware"] = nameof(SoftwareVersionDto.ArticleVersion),
    };

    public static void MapDownloads(this RouteGroupBuilder api, IEndpointRouteBuilder app)
    {
        var softwares = api.MapGroup("/softwares");

        softwares.MapGet("/get-millesim", (HttpContext context, DataStore store) => Admitted(store, context,
            () => store.DownloadableSoftwares.SelectMany(s => s.DownloadSoftware).Select(v => v.Millesim).Distinct().OrderDescending().ToList()));

        softwares.MapGet("/get-shortname", (HttpContext context, DataStore store) => Admitted(store, context,
            () => store.DownloadableSoftwares.Select(s => s.Shortname).Distinct().Order().ToList()));

        softwares.MapGet("/download-softwares", (HttpRequest request, HttpContext context, DataStore store) => Admitted(store, context, () =>
        {
            var query = PaginateQuery.FromQueryString(request.QueryString.Value ?? "");
            // "All" in a drop-down sends an empty value: it filters nothing.
            query.Fields.RemoveAll(f => f.Value is null or "");
            var byVersion = query.Fields.Where(f => VersionFields.ContainsKey(f.PropertyName)).ToList();
            query.Fields.RemoveAll(byVersion.Contains);
            var page = query.Apply(store.DownloadableSoftwares
                .Where(s => byVersion.All(f => new PaginateQuery(0, 0, [], [new Field(VersionFields[f.PropertyName], f.Condition, f.Value)]).Apply(s.DownloadSoftware).TotalItems > 0))
                .Select(s => new Row(s)));
            return new PaginatedResponse<SoftwaresDto>(page.Datas.Select(r => DataStore.Copy(r.Software)).ToList(), page.TotalItems);
        }));

        // The body is the file of a version (its InstallerUrl or ReadmeUrl); the answer, a link to it.
        softwares.MapPost("/download-link-file", ([FromBody] string file, HttpRequest request, HttpContext context, DataStore store) => Admitted(store, context, () =>
            store.FindSoftwareFile(file) is null
                ? null
                : $"{request.Scheme}://downloads.{request.Host}/files/{store.AddDownloadLink(file, store.CurrentUser(context)?.User.Email).Key}/{Path.GetFileName(file)}"));

        // The file host: a small file for each link handed out; release notes show in the browser.
        app.MapGet("/files/{key}/{name}", (string key, DataStore store) =>
        {
            lock (store.Sync)
            {
                if (store.FindDownloadLink(key) is not { } link || store.FindSoftwareFile(link.File) is not (var software, var version))
                {
                    return Results.NotFound();
                }

                link.Downloads.Add(DateTime.UtcNow);
                var readme = link.File == version.ReadmeUrl;
                var text = $"{software.SoftwareLabel} {version.ArticleVersion} ({version.ArticleReleaseDate:dd/MM/yyyy}): {(readme ? "release notes" : "installer")} of the stand-in.\n";
                return Results.File(System.Text.Encoding.UTF8.GetBytes(text), readme ? "text/plain; charset=utf-8" : "application/octet-stream",
                    readme ? null : Path.GetFileName(link.File));
            }
        });
    }

    /// <summary>The answer for an expert or a reseller (404 when it is null), 403 for any other user.</summary>
    private static IResult Admitted<T>(DataStore store, HttpContext context, Func<T?> answer)
    {
        lock (store.Sync)
        {
            var tierType = store.FindTier(store.CurrentUser(context)?.User.PcfCode)?.TierType;
            if (tierType is not { } type || !(type.IsExpert() || type.IsRevendeur()))
            {
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            }

            return answer() is { } result ? Results.Ok(result) : Results.NotFound();
        }
    }

    /// <summary>
    /// What the page sorts and filters a software on. DownloadSoftware, as a sort key, is the vintage
    /// of its newest version (newest vintage first: the chosen column then orders each vintage);
    /// LastDownloadSoftware is the newest version.
    /// </summary>
    private sealed record Row(SoftwaresDto Software)
    {
        public string? SoftwareLabel => Software.SoftwareLabel;
        public string? Shortname => Software.Shortname;
        public string? Technologie => Software.Technologie;
        public bool IsAddon => Software.IsAddon;
        public string? LastDownloadSoftware => Software.DownloadSoftware.FirstOrDefault()?.ArticleVersion;
        public int DownloadSoftware => Software.DownloadSoftware.FirstOrDefault()?.Millesim ?? 0;
    }
}
