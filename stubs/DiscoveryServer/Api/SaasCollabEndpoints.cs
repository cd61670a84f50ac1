// Stand-in for the web API: the SaaS console's folder details, collaborators, seats and folder assignments
// (api/v1/saas…, api/v1/contacts…, api/v2/saas/paginatedusers), read and written by SaasUserService, SaasFolderService
// and ContactService. A collaborator's folders are the SaaS folders whose contacts hold their e-mail.
using Discovery.Dto.Saas;
using Discovery.Dto.Www;
using DiscoveryServer.Store;
using Microsoft.AspNetCore.Authentication.JwtBearer;

namespace DiscoveryServer.Api;

public static class SaasCollabEndpoints
{
    public static void MapSaasCollab(this RouteGroupBuilder api, IEndpointRouteBuilder app)
    {
        var saas = api.MapGroup("/saas");

        // One folder and its licence, for the tier or its expert or reseller. Null seat counts mean unlimited.
        saas.MapGet("/folders/details/{folderId:int}/{isClientMixte}", (int folderId, HttpContext context, DataStore store) =>
            OnFolder(store, context, folderId, folder =>
            {
                var licence = store.FindLicence(folder.LicenceNumber)?.Licence;
                var manager = store.FindTier(folder.PcfCode)?.ExpertPcfCode;
                return Results.Ok(new DiscoverySaasFolderDetailsDto
                {
                    FolderId = folder.Id,
                    FolderLabel = folder.Name,
                    ArticleLabel = licence?.ArtCode,
                    CompanyName = store.FindTier(folder.PcfCode)?.Tier.PcfRs,
                    PcfCode = folder.PcfCode,
                    ExpirationDate = licence?.LicencesServices.Max(s => s.ServFin),
                    License = folder.LicenceNumber,
                    LicFolderNumber = DataStore.MaxSaasFoldersPerLicence,
                    ManagementType = folder.LicUse ?? licence?.LicUse,
                    HasExpertOnFolder = manager is not null && folder.ContactEmails.Any(e => DataStore.SameTier(store.FindUserByEmail(e)?.User.PcfCode, manager)),
                });
            }));

        // The folder's collaborators: those of its own tier, or (false) the others (its expert's or reseller's).
        saas.MapGet("/ContactAttachedFolder/{folderId:int}/{isFolderTiersContact:bool}/{email?}", (int folderId, bool isFolderTiersContact, HttpRequest request, HttpContext context, DataStore store) =>
            OnFolder(store, context, folderId, folder => Results.Ok(request.Paginate(folder.ContactEmails.Select(store.FindUserByEmail).OfType<StoredUser>()
                .Where(u => DataStore.SameTier(u.User.PcfCode, folder.PcfCode) == isFolderTiersContact).Select(store.ToCollaboratorDto).ToList()))));

        // The folder tier's users, each with whether they have the folder (assignment page).
        saas.MapPost("/folders/{folderId:int}/collabs/{pcfCode}", (int folderId, string pcfCode, HttpContext context, DataStore store) =>
            OnFolder(store, context, folderId, folder => DataStore.SameTier(pcfCode, folder.PcfCode)
                ? Results.Ok(store.UsersOfTier(pcfCode).Select(u => store.ToFolderAccessDto(u, folder)).ToList())
                : Results.BadRequest()));

        // The seat holders of the folder tier's expert or reseller (asked by that expert or by the tier itself), each with whether they have the folder.
        saas.MapGet("/folders/{folderId:int}/collabs/expert/{pcfCode}/{clientPcfCode?}", (int folderId, string pcfCode, HttpContext context, DataStore store) =>
            OnFolder(store, context, folderId, folder => DataStore.SameTier(store.CurrentUser(context)?.User.PcfCode, pcfCode)
                ? Results.Ok(store.UsersOfTier(store.FindTier(folder.PcfCode)?.ExpertPcfCode ?? pcfCode).Where(u => store.HoldsSaasSeat(u.User.Email)).Select(u => store.ToFolderAccessDto(u, folder)).ToList())
                : Results.StatusCode(StatusCodes.Status403Forbidden)));

        // The folders of one licence, each with whether the collaborator has it.
        saas.MapGet("/licences/{licence:int}/folders/collaborateur/{email}", (int licence, string email, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return store.FindLicence(licence) is { } found && store.CanManageSaasTier(store.CurrentUser(context), found.Tier.Tier.PcfCode)
                    ? Results.Ok(store.SaasFolders.Where(f => f.LicenceNumber == licence).Select(f => new DiscoverySaasFolderAssignDto
                    {
                        DosId = f.Id,
                        DosLibelle = f.Name,
                        IsMyCollabAssigned = f.ContactEmails.Contains(email, StringComparer.OrdinalIgnoreCase),
                    }).ToList())
                    : Results.StatusCode(StatusCodes.Status403Forbidden);
            }
        });

        // A collaborator of the signed-in user's tier: their folders of that tier (own) or of its clients.
        saas.MapGet("/GetFoldersByContact/{contactEmail}/{isOwnFolder:bool}/{userEmail}", (string contactEmail, bool isOwnFolder, HttpRequest request, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var user = store.CurrentUser(context);
                if (!DataStore.SameTier(store.FindUserByEmail(contactEmail)?.User.PcfCode, user?.User.PcfCode))
                {
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                }

                return Results.Ok(request.Paginate(store.SaasFoldersOf(contactEmail)
                    .Where(f => DataStore.SameTier(f.PcfCode, user!.User.PcfCode) == isOwnFolder && store.CanManageSaasTier(user, f.PcfCode))
                    .Select(store.ToDto).ToList()));
            }
        });

        // The clients of an expert or reseller (company picker of the folder assignment).
        saas.MapGet("/{pcfCode}/clients", (string pcfCode, HttpContext context, DataStore store) => Own(store, context, pcfCode, () =>
            Results.Ok(new DiscoveryReturnDto<List<DiscoveryWwwTiersDto>>
            {
                Success = true,
                Retour = store.Tiers.Where(t => DataStore.SameTier(t.ExpertPcfCode, pcfCode))
                    .Select(t => new DiscoveryWwwTiersDto { PcfCode = t.Tier.PcfCode, RaisonSociale = t.Tier.PcfRs }).ToList(),
            })));

        // The tier's users, each with whether they hold a seat, and the number of seats.
        saas.MapGet("/collabs/{pcfCode}", (string pcfCode, HttpContext context, DataStore store) => Own(store, context, pcfCode, () =>
            Results.Ok(store.UsersOfTier(pcfCode).Select(u => new DiscoverySaasCollabAccessDto
            {
                ContactEmail = u.User.Email,
                PcfCode = u.User.PcfCode,
                IsSaasCollaborator = store.HoldsSaasSeat(u.User.Email),
                HasValidAccount = u.User.PasswordSet,
            }).ToList())));

        saas.MapGet("/services/usable-collabs-limit/{pcfCode}", (string pcfCode, HttpContext context, DataStore store) =>
            Own(store, context, pcfCode, () => Results.Ok(store.SeatsOf(pcfCode).Limit)));

        // Gives seats to the tier's users and takes them back (an administrator of the tier); false beyond the seats.
        saas.MapPost("/collabs/assign", (DiscoveryAddRemoveSaasCollabContactsDto request, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var user = store.CurrentUser(context);
                var contacts = request.ContactsToAdd.Concat(request.ContactsToRemove).ToList();
                if (user is null || !DataStore.IsAdmin(user) || contacts.Any(c => !DataStore.SameTier(store.FindUserByEmail(c.CctEmail)?.User.PcfCode, user.User.PcfCode)))
                {
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                }

                var seats = store.SeatsOf(user.User.PcfCode);
                var emails = seats.Emails.Except(request.ContactsToRemove.Select(c => c.CctEmail!), StringComparer.OrdinalIgnoreCase)
                    .Union(request.ContactsToAdd.Select(c => c.CctEmail!), StringComparer.OrdinalIgnoreCase).ToList();
                if (emails.Count > seats.Limit)
                {
                    return Results.Ok(false);
                }

                seats.Emails = emails;
                return Results.Ok(true);
            }
        });

        // Ends a user's remote session: recorded only (the host program is not part of this stand-in).
        saas.MapPost("/citrix/session/{email}/kill", (string email, DiscoverySaasUserDto request, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var user = store.CurrentUser(context);
                if (store.FindUserByEmail(email) is not { } target)
                {
                    return Results.NotFound();
                }

                if (!DataStore.SameTier(user?.User.PcfCode, target.User.PcfCode) && !store.SaasFoldersOf(email).Any(f => store.CanManageSaasTier(user, f.PcfCode)))
                {
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                }

                store.Data.CitrixKills.Add(new StoredCitrixKill { Email = target.User.Email!, By = user?.User.Email, At = DateTime.UtcNow });
                return Results.Ok();
            }
        });

        var contacts = api.MapGroup("/contacts");

        contacts.MapPut("/collabs/folders/assignments/{forceDelete}", (DiscoveryAssociateDissociateDto request, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return store.CurrentUser(context) is { } user ? Results.StatusCode(store.AssignSaasFolders(user, request)) : Results.Unauthorized();
            }
        });

        contacts.MapGet("/tiers/{email}/collaborateur/saas", (string email, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return Results.Ok(store.HoldsSaasSeat(email));
            }
        });

        contacts.MapGet("/tiers/{pcfCode}/any/collaborateur/saas", (string pcfCode, HttpContext context, DataStore store) =>
            Own(store, context, pcfCode, () => Results.Ok(store.SeatsOf(pcfCode).Emails.Count > 0)));

        // The tier's users as SaaS collaborators, page by page (mes-collaborateurs).
        app.MapGroup("/api/v2/saas")
            .RequireAuthorization(policy => policy.AddAuthenticationSchemes(JwtBearerDefaults.AuthenticationScheme).RequireAuthenticatedUser())
            .MapGet("/paginatedusers/{pcfCode}", (string pcfCode, HttpRequest request, HttpContext context, DataStore store) =>
                Own(store, context, pcfCode, () => Results.Ok(request.Paginate(store.UsersOfTier(pcfCode).Select(store.ToCollaboratorDto).ToList()))));
    }

    /// <summary>Runs <paramref name="answer"/> under the store's lock when the signed-in user belongs to the tier; 403 otherwise.</summary>
    private static IResult Own(DataStore store, HttpContext context, string pcfCode, Func<IResult> answer)
    {
        lock (store.Sync)
        {
            return DataStore.SameTier(store.CurrentUser(context)?.User.PcfCode, pcfCode) ? answer() : Results.StatusCode(StatusCodes.Status403Forbidden);
        }
    }

    /// <summary>Runs <paramref name="answer"/> on the folder when the signed-in user may manage it; 404 or 403 otherwise.</summary>
    private static IResult OnFolder(DataStore store, HttpContext context, int folderId, Func<StoredSaasFolder, IResult> answer)
    {
        lock (store.Sync)
        {
            if (store.SaasFolders.FirstOrDefault(f => f.Id == folderId) is not { } folder)
            {
                return Results.NotFound();
            }

            return store.CanManageSaasTier(store.CurrentUser(context), folder.PcfCode) ? answer(folder) : Results.StatusCode(StatusCodes.Status403Forbidden);
        }
    }
}
