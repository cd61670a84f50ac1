// Stand-in for the web API: the SaaS console's clients, licences and folders (api/v1/saas…, api/v1/folder…,
// api/v1/contacts/detach…), read and written by SaasUserService, SaasFolderService and SaasLicenceService.
using Discovery.Dto.Saas;
using DiscoveryServer.Store;
using Microsoft.AspNetCore.Mvc;

namespace DiscoveryServer.Api;

public static class SaasEndpoints
{
    public static void MapSaas(this RouteGroupBuilder api)
    {
        var saas = api.MapGroup("/saas");

        // The reseller's clients, one row per licence of theirs; only the reseller's own users.
        saas.MapGet("/rvd/{pcfCode}/clients", (string pcfCode, HttpRequest request, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                if (!DataStore.SameTier(store.CurrentUser(context)?.User.PcfCode, pcfCode))
                {
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                }

                var clients = store.Tiers.Where(t => DataStore.SameTier(t.ExpertPcfCode, pcfCode))
                    .SelectMany(t => t.Tier.Licences.Select(l => store.ToSaasClientDto(t, l.LicNumero)));
                return Results.Ok(request.Paginate(clients));
            }
        });

        // One client as its expert or reseller sees it; licence 0 takes the client's first licence.
        saas.MapGet("/clients/{pcfCode}/info/{type}/{licNumero:int}", (string pcfCode, int licNumero, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                if (store.FindTier(pcfCode) is not { } client)
                {
                    return Results.NotFound();
                }

                return store.CanManageSaasTier(store.CurrentUser(context), pcfCode)
                    ? Results.Ok(store.ToSaasClientDto(client, licNumero != 0 ? licNumero : client.Tier.Licences.FirstOrDefault()?.LicNumero ?? 0))
                    : Results.StatusCode(StatusCodes.Status403Forbidden);
            }
        });

        // The tier's licences, for the tier itself or its expert or reseller.
        saas.MapGet("/{pcfCode}/licences/{paId?}", (string pcfCode, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return store.CanManageSaasTier(store.CurrentUser(context), pcfCode)
                    ? Results.Ok(store.FindTier(pcfCode)?.Tier.Licences.Select(store.ToWwwDto).ToList() ?? new())
                    : Results.StatusCode(StatusCodes.Status403Forbidden);
            }
        });

        // A reseller's client's licences; only the reseller's own users.
        saas.MapGet("/rvd/{rvdPcfCode}/licences/{clientPcfCode}/{paId?}", (string rvdPcfCode, string clientPcfCode, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var client = store.FindTier(clientPcfCode);
                return DataStore.SameTier(store.CurrentUser(context)?.User.PcfCode, rvdPcfCode) && DataStore.SameTier(client?.ExpertPcfCode, rvdPcfCode)
                    ? Results.Ok(client!.Tier.Licences.Select(store.ToWwwDto).ToList())
                    : Results.StatusCode(StatusCodes.Status403Forbidden);
            }
        });

        // The signed-in user's own tier's folders (mes-dossiers).
        saas.MapGet("/{pcfCode}/foldersByPcfCode/{email}", (string pcfCode, HttpRequest request, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return DataStore.SameTier(store.CurrentUser(context)?.User.PcfCode, pcfCode)
                    ? Results.Ok(request.Paginate(store.SaasFolders.Where(f => DataStore.SameTier(f.PcfCode, pcfCode)).Select(store.ToDto).ToList()))
                    : Results.StatusCode(StatusCodes.Status403Forbidden);
            }
        });

        // The folders of a tier on the licences its expert manages ("P") or shares ("M"), for the tier or its expert.
        saas.MapGet("/ExpertAccessibleFolders/{pcfCode}/{email}", (string pcfCode, HttpRequest request, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return store.CanManageSaasTier(store.CurrentUser(context), pcfCode)
                    ? Results.Ok(request.Paginate(store.SaasFolders.Where(f => DataStore.SameTier(f.PcfCode, pcfCode))
                        .Where(f => store.FindLicence(f.LicenceNumber)?.Licence.LicUse is "P" or "M").Select(store.ToDto).ToList()))
                    : Results.StatusCode(StatusCodes.Status403Forbidden);
            }
        });

        // The folders of one licence of a reseller's client.
        saas.MapGet("/rvd/{licence:int}/folders/{email}", (int licence, HttpRequest request, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return store.FindLicence(licence) is { } found && store.CanManageSaasTier(store.CurrentUser(context), found.Tier.Tier.PcfCode)
                    ? Results.Ok(request.Paginate(store.SaasFolders.Where(f => f.LicenceNumber == licence).Select(store.ToDto).ToList()))
                    : Results.StatusCode(StatusCodes.Status403Forbidden);
            }
        });

        // Deletion here is done at once: no folder is ever left waiting.
        saas.MapGet("/folders/delete/process/{email}", () => Results.Ok(Array.Empty<int>()));

        // True when the licence can take no more folders.
        saas.MapGet("/folders/available/{pcfCode}/{licNumber:int}", (int licNumber, DataStore store) =>
        {
            lock (store.Sync)
            {
                return Results.Ok(store.IsSaasLicenceFull(licNumber));
            }
        });

        // A new folder on a running licence of the tier, under a free name, while the licence has room.
        saas.MapPost("/folders/create", (DiscoverySaasCreateDosDto request, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var user = store.CurrentUser(context);
                if (!store.CanManageSaasTier(user, request.PcfCode))
                {
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                }

                if (string.IsNullOrWhiteSpace(request.Label) || request.Label.Trim().Length > TrialVersionsEndpoints.FolderNameMaxLength
                    || store.FindLicence(request.LicenceNumero) is not { } found || !DataStore.SameTier(found.Tier.Tier.PcfCode, request.PcfCode))
                {
                    return Results.BadRequest();
                }

                if (store.SaasFolderExists(request.PcfCode, request.Label) || store.IsSaasLicenceFull(request.LicenceNumero)
                    || found.Licence.LicencesServices.Max(s => s.ServFin) < DateTime.Now)
                {
                    return Results.Conflict();
                }

                return Results.Ok(store.AddSaasFolder(found.Tier.Tier.PcfCode!, request.LicenceNumero, request.Label, user!).Id);
            }
        });

        // Deletes the folders, all or none; each must be one the user may manage.
        api.MapDelete("/folder/delete/folders", ([FromBody] DiscoverySaasDeleteDossiersDto request, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var user = store.CurrentUser(context);
                var folders = store.SaasFolders.Where(f => request.DosIds.Contains(f.Id)).ToList();
                if (request.DosIds.Length == 0 || folders.Count != request.DosIds.Distinct().Count())
                {
                    return Results.NotFound();
                }

                if (!folders.All(f => store.CanManageSaasTier(user, f.PcfCode)))
                {
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                }

                store.SaasFolders.RemoveAll(folders.Contains);
                return Results.Ok();
            }
        });

        // Takes the contacts of the tiers named off the folders; answers how many were taken off.
        api.MapPut("/contacts/detach/folders/contacts", (List<DiscoverySaasDetachContactsDto> request, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var user = store.CurrentUser(context);
                var folders = request.Select(r => (Folder: store.SaasFolders.FirstOrDefault(f => f.Id == r.DosId), r.Contacts)).ToList();
                if (folders.Any(f => f.Folder is null))
                {
                    return Results.NotFound();
                }

                if (!folders.All(f => store.CanManageSaasTier(user, f.Folder!.PcfCode)))
                {
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                }

                var detached = folders.Sum(f =>
                {
                    var emails = f.Contacts.SelectMany(store.EmailsOfTier).ToHashSet(StringComparer.OrdinalIgnoreCase);
                    return f.Folder!.ContactEmails.RemoveAll(emails.Contains);
                });
                return Results.Ok(detached);
            }
        });
    }
}
