// Stand-in for the web API: online trial versions (api/v1/trialVersions…), the demo articles and desktop
// trial sheets, and the folder-name check (api/v1/saas/folders/exist), read and written by
// TrialVersionsService and SaasFolderService.
using Discovery.Dto.Saas;
using Discovery.Dto.TrialVersions;
using DiscoveryServer.Store;
using Microsoft.AspNetCore.Mvc;

namespace DiscoveryServer.Api;

public static class TrialVersionsEndpoints
{
    /// <summary>The longest folder name the creation form lets through.</summary>
    internal const int FolderNameMaxLength = 60;

    public static void MapTrialVersions(this RouteGroupBuilder api)
    {
        var trials = api.MapGroup("/trialVersions");

        // One page of the tier's trial folders; only the signed-in user's own tier.
        trials.MapGet("/{pcfCode}/online", (string pcfCode, HttpRequest request, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return IsOwnTier(store, context, pcfCode)
                    ? Results.Ok(request.Paginate(store.TrialFoldersOf(pcfCode).Select(f => DataStore.Copy(f.Folder)).ToList()))
                    : Results.StatusCode(StatusCodes.Status403Forbidden);
            }
        });

        // A new trial folder for the signed-in user: an article the tier never tried, a free name.
        trials.MapPost("/online", (SaasDemoCreateArticleDto request, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var user = store.CurrentUser(context);
                if (user is null || !IsOwnTier(store, context, request.PcfCode))
                {
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                }

                if (string.IsNullOrWhiteSpace(request.FolderName) || request.FolderName.Trim().Length > FolderNameMaxLength)
                {
                    return Results.BadRequest("FolderName");
                }

                var article = store.AvailableSaasDemoArticles(request.PcfCode, null).FirstOrDefault(a => a.ArtCode == request.ArticleCode);
                if (article is null || store.TrialFolderExists(request.PcfCode, request.FolderName))
                {
                    return Results.Conflict();
                }

                return Results.Ok(store.AddTrialFolder(request.PcfCode!, user.User.Email!, article, request.FolderName));
            }
        });

        // Deletes the user's own folders of the tier, all or none.
        trials.MapDelete("/{pcfCode}/online/{email}", (string pcfCode, string email, [FromBody] int[] folderIds, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var user = store.CurrentUser(context);
                if (user is null || !IsOwnTier(store, context, pcfCode) || !string.Equals(user.User.Email, email, StringComparison.OrdinalIgnoreCase))
                {
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                }

                var folders = store.TrialFoldersOf(pcfCode)
                    .Where(f => folderIds.Contains(f.Folder.FolderId) && string.Equals(f.Folder.AttachedContactEmail, email, StringComparison.OrdinalIgnoreCase))
                    .ToList();
                if (folderIds.Length == 0 || folders.Count != folderIds.Distinct().Count())
                {
                    return Results.NotFound();
                }

                folders.ForEach(f => f.Deleted = true);
                return Results.Ok();
            }
        });

        trials.MapGet("/saasDemoArticles", (string? countryCode, DataStore store) =>
        {
            lock (store.Sync)
            {
                return Results.Ok(store.Data.SaasDemoArticles
                    .Where(a => string.IsNullOrEmpty(countryCode) || string.Equals(a.CountryCode, countryCode, StringComparison.OrdinalIgnoreCase))
                    .Select(a => new SaasDemoArticleDto { ArtCode = a.ArtCode, Label = a.Label, ShortName = a.ShortName })
                    .ToList());
            }
        });

        trials.MapGet("/saasDemoArticles/available/{pcfCode}", (string pcfCode, string? countryCode, DataStore store) =>
        {
            lock (store.Sync)
            {
                return Results.Ok(store.AvailableSaasDemoArticles(pcfCode, countryCode).Select(DataStore.Copy).ToList());
            }
        });

        trials.MapGet("/desktopDemoArticles", (DataStore store) => { lock (store.Sync) { return Results.Ok(store.Data.DesktopDemoArticles.Select(DataStore.Copy).ToList()); } });

        trials.MapGet("/desktopDemoArticles/available/{pcfCode}", (string pcfCode, DataStore store) =>
        {
            lock (store.Sync)
            {
                return Results.Ok(store.AvailableDesktopDemoArticles(pcfCode).Select(DataStore.Copy).ToList());
            }
        });

        // Whether the tier already has a trial or SaaS folder of that name.
        api.MapPost("/saas/folders/exist", (DiscoveryFilteredSaasDossierDto folder, DataStore store) =>
        {
            lock (store.Sync)
            {
                return Results.Ok(store.TrialFolderExists(folder.PcfCode, folder.FolderLabel) || store.SaasFolderExists(folder.PcfCode, folder.FolderLabel));
            }
        });
    }

    private static bool IsOwnTier(DataStore store, HttpContext context, string? pcfCode)
        => string.Equals(store.CurrentUser(context)?.User.PcfCode, pcfCode, StringComparison.OrdinalIgnoreCase);
}
