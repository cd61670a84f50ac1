// Stand-in for the web API: "my software and services" (api/v1/MySoftwaresAndServices…, mySoftwareDetail…), the licence server's activation code and JeDeclare (api/v1/jedeclare…).
using Discovery.Dto;
using Discovery.Dto.SoftwareAndServices;
using DiscoveryServer.Store;

namespace DiscoveryServer.Api;

/// <summary>
/// A user sees and asks about the licences of their own tier only (403 for another tier, 404 for a
/// licence that is not theirs). Requests about a licence are recorded with their mails. The
/// activation code comes from a licence server, which always refuses here.
/// </summary>
public static class SoftwareEndpoints
{
    public static void MapSoftware(this RouteGroupBuilder api)
    {
        var softwares = api.MapGroup("/MySoftwaresAndServices");

        softwares.MapGet("/{pcfCode}", (string pcfCode, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return IsOwnTier(store, context, pcfCode)
                    ? Results.Ok(store.SoftwaresOf(pcfCode).Select(s => DataStore.Copy(s.Software)).ToList())
                    : Results.Forbid();
            }
        });

        softwares.MapPut("/UpdateComputerChangeDate/{pcfCode}/{license:int}", (string pcfCode, int license, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                if (OwnSoftware(store, context, license) is not { } software || !IsOwnTier(store, context, pcfCode))
                {
                    return Results.NotFound();
                }

                software.Software.LastComputerEditionDate = DateTime.UtcNow;
                return Results.Ok();
            }
        });

        softwares.MapPost("/ManageSoftwareEmail/", (ManageSoftwareDto dto, HttpContext context, DataStore store) => Record(store, context, "ManageSoftware", dto));
        softwares.MapPost("/TerminateContractEmail/", (ManageSoftwareDto dto, HttpContext context, DataStore store) => Record(store, context, "TerminateContract", dto));

        var detail = api.MapGroup("/mySoftwareDetail");

        detail.MapGet("/setups/{pcfCode}/{licence:int}/{stationCount:int}/{ficheTechniqueMaitreId:int}", (string pcfCode, int licence, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return OwnSoftware(store, context, licence) is { } software && IsOwnTier(store, context, pcfCode)
                    ? Results.Ok(context.Request.Paginate(DataStore.Copy(software.Setups)))
                    : Results.NotFound();
            }
        });

        detail.MapGet("/components/{pcfCode}/{licence:int}", (string pcfCode, int licence, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return OwnSoftware(store, context, licence) is { } software && IsOwnTier(store, context, pcfCode)
                    ? Results.Ok(context.Request.Paginate(DataStore.Copy(software.Components)))
                    : Results.NotFound();
            }
        });

        detail.MapGet("/download/{installed:int}/{available:int}/{licenceId:int}", (int licenceId, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return (OwnSoftware(store, context, licenceId)?.Software.SoftwareDownload ?? store.PartnerCustomerDownload(context, licenceId)) is { } download
                    ? Results.Ok(DataStore.Copy(download))
                    : Results.NotFound();
            }
        });

        detail.MapGet("/digicompta/{licenceId:int}", (int licenceId, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return OwnSoftware(store, context, licenceId)?.Digicompta is { } use ? Results.Ok(use) : Results.NotFound();
            }
        });

        // The licence server: it never gives a code here.
        api.MapGet("/activation/getActivationCode/{pcfCode}/{licence:int}", () =>
            Results.Json("Le serveur de licences ne délivre pas de code ici.", statusCode: StatusCodes.Status403Forbidden));

        MapJeDeclare(api.MapGroup("/jedeclare/{pcfCode}"));
    }

    /// <summary>The tier's JeDeclare account: 200 when it has the service, the account or 204, its creation and its mail.</summary>
    private static void MapJeDeclare(RouteGroupBuilder jeDeclare)
    {
        jeDeclare.MapPost("/hasService", (string pcfCode, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return IsOwnTier(store, context, pcfCode) && store.HasJeDeclareService(pcfCode) ? Results.Ok() : Results.NoContent();
            }
        });

        jeDeclare.MapGet("", (string pcfCode, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                if (!IsOwnTier(store, context, pcfCode))
                {
                    return Results.Forbid();
                }
                return store.JeDeclareAccountOf(pcfCode) is { } account ? Results.Ok(DataStore.Copy(account)) : Results.NoContent();
            }
        });

        // 409 when the tier has an account, 412 without the service, 400 (the login between brackets) when another tier has the login.
        jeDeclare.MapPost("", (string pcfCode, JeDeclareCreateAccountDto dto, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                if (!IsOwnTier(store, context, pcfCode))
                {
                    return Results.Forbid();
                }
                if (store.JeDeclareAccountOf(pcfCode) is not null)
                {
                    return Results.Conflict();
                }
                if (!store.HasJeDeclareService(pcfCode))
                {
                    return Results.StatusCode(StatusCodes.Status412PreconditionFailed);
                }
                if (string.IsNullOrWhiteSpace(dto.JdcLogin) || string.IsNullOrWhiteSpace(dto.ContactEmail))
                {
                    return Results.BadRequest("");
                }
                if (store.Data.JeDeclareAccounts.Any(a => string.Equals(a.JdcLogin, dto.JdcLogin.Trim(), StringComparison.OrdinalIgnoreCase)))
                {
                    return Results.BadRequest($"L'identifiant [{dto.JdcLogin.Trim()}] est déjà utilisé.");
                }

                store.AddJeDeclareAccount(pcfCode, dto.JdcLogin.Trim());
                store.RecordMail(dto.ContactEmail, "Votre compte JeDeclare", $"{dto.FirstName} {dto.LastName}, identifiant {dto.JdcLogin.Trim()}, {dto.CompanyName} (SIRET {dto.Siren}{dto.Nic})");
                return Results.Ok();
            }
        });

        jeDeclare.MapPost("/sendEmail", (string pcfCode, string contactEmail, string? firstName, string? lastName, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                if (!IsOwnTier(store, context, pcfCode) || store.JeDeclareAccountOf(pcfCode) is not { } account)
                {
                    return Results.NotFound();
                }

                store.RecordMail(contactEmail, "Votre compte JeDeclare", $"{firstName} {lastName}, identifiant {account.JdcLogin}");
                return Results.Ok();
            }
        });
    }

    private static IResult Record(DataStore store, HttpContext context, string kind, ManageSoftwareDto dto)
    {
        lock (store.Sync)
        {
            if (OwnSoftware(store, context, dto.License) is null)
            {
                return Results.NotFound();
            }

            store.RecordSoftwareRequest(kind, store.CurrentUser(context)?.User.Email, dto);
            return Results.Ok();
        }
    }

    private static bool IsOwnTier(DataStore store, HttpContext context, string pcfCode)
        => string.Equals(store.CurrentUser(context)?.User.PcfCode, pcfCode, StringComparison.OrdinalIgnoreCase);

    private static StoredSoftware? OwnSoftware(DataStore store, HttpContext context, int licence)
        => store.FindSoftware(licence) is { } software && IsOwnTier(store, context, software.PcfCode) ? software : null;
}
