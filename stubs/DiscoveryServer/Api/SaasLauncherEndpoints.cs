// Stand-in for the web API: the SaaS launcher (api/v1/saas/{email}/folders, …/OpenSoftwareByInfos, …/{login}/favorite/{folderId}),
// read and written by SaasFolderService, and a plain page for the online software that a launched folder opens (ManageSaasUrl).
using System.Text.Json;
using Discovery.Dto.Saas;
using DiscoveryServer.Store;

namespace DiscoveryServer.Api;

/// <summary>
/// A user's folders are those assigned to them in the SaaS console (see <see cref="DataStore.SaasFoldersOf"/>);
/// their SaaS login is their e-mail. Each route answers the signed-in user's own e-mail or login only (403).
/// </summary>
public static class SaasLauncherEndpoints
{
    public static void MapSaasLauncher(this RouteGroupBuilder api, IEndpointRouteBuilder app)
    {
        var saas = api.MapGroup("/saas");

        // The user's folders, with their login, favourite flag and last opening.
        saas.MapGet("/{email}/folders", (string email, HttpRequest request, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                if (!IsOwn(store, context, email))
                {
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                }

                var rows = store.SaasFoldersOf(email).Select(f =>
                {
                    var row = JsonSerializer.Deserialize<LauncherFolder>(JsonSerializer.Serialize(store.ToDto(f), DataStore.JsonOptions), DataStore.JsonOptions)!;
                    row.Login = email;
                    row.Favorite = store.IsSaasFavorite(email, f.Id);
                    row.LastOpenedFolderDate = store.LastSaasLaunch(email, f.Id);
                    return row;
                });
                return Results.Ok(request.Paginate(rows.ToList()));
            }
        });

        // Opens one of the user's folders (recorded) while its licence runs; the client then opens ManageSaasUrl.
        saas.MapPost("/{email}/OpenSoftwareByInfos", (string email, DiscoverySaasDossierDto request, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                if (!IsOwn(store, context, email))
                {
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                }

                if (store.SaasFoldersOf(email).FirstOrDefault(f => f.Id == request.DosId) is not { } folder)
                {
                    return Results.NotFound();
                }

                if (store.FindLicence(folder.LicenceNumber)?.Licence.LicencesServices.Any(s => s.ServFin >= DateTime.Now) != true)
                {
                    return Results.UnprocessableEntity();
                }

                store.Data.SaasLaunches.Add(new StoredSaasLaunch { FolderId = folder.Id, Email = email, OpenedAt = DateTime.Now });
                return Results.Ok();
            }
        });

        saas.MapPost("/{login}/favorite/{folderId:int}", (string login, int folderId, HttpContext context, DataStore store) => Favorite(store, context, login, folderId, true));
        saas.MapDelete("/{login}/favorite/{folderId:int}", (string login, int folderId, HttpContext context, DataStore store) => Favorite(store, context, login, folderId, false));

        // The maker's online software, which is not rebuilt here.
        app.MapGet("/online-software/", () => Results.Content(
            "<!DOCTYPE html><html><head><title>Online software</title></head><body><p>Stand-in for the online software: the folder would open here.</p></body></html>",
            "text/html; charset=utf-8"));
    }

    /// <summary>Marks or unmarks one of the user's folders; a mark beyond <see cref="DataStore.MaxSaasFavorites"/> is refused (409).</summary>
    private static IResult Favorite(DataStore store, HttpContext context, string login, int folderId, bool favorite)
    {
        lock (store.Sync)
        {
            if (!IsOwn(store, context, login))
            {
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            }

            var folders = store.SaasFoldersOf(login).ToList();
            if (folders.All(f => f.Id != folderId))
            {
                return Results.NotFound();
            }

            if (favorite && !store.IsSaasFavorite(login, folderId) && folders.Count(f => store.IsSaasFavorite(login, f.Id)) >= DataStore.MaxSaasFavorites)
            {
                return Results.Conflict();
            }

            store.SetSaasFavorite(login, folderId, favorite);
            return Results.Ok(new DiscoveryReturnDto<bool?> { Success = true, Retour = favorite });
        }
    }

    private static bool IsOwn(DataStore store, HttpContext context, string email)
        => string.Equals(store.CurrentUser(context)?.User.Email, email, StringComparison.OrdinalIgnoreCase);

    /// <summary>A folder row, with the licence number also under the name the launcher filters and sorts it by.</summary>
    private sealed class LauncherFolder : DiscoveryFilteredSaasDossierDto
    {
        public string? License => LicenceNumber;
    }
}
