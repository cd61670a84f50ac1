// Stand-in for the web API: the tier's users managed by an administrator (create, delete, password e-mail) and its primary contact.
using System.Net.Mail;
using DiscoveryServer.Store;
using Microsoft.AspNetCore.Mvc;
using Privivan.Authentification.Dtos;
using Privivan.Authentification.Dtos.Users;

namespace DiscoveryServer.Api;

public static class UsersEndpoints
{
    public static void MapUsers(this RouteGroupBuilder api)
    {
        var users = api.MapGroup("/login/users");

        // An administrator adds a user to their tier (or to a tier it manages: the activation wizard's new customer); 409 when the e-mail already has a login.
        users.MapPost("", (UserDto dto, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var caller = store.CurrentUser(context);
                if (caller is null || !DataStore.IsAdmin(caller) || !store.Manages(caller, dto.PcfCode))
                {
                    return Results.Forbid();
                }

                if (string.IsNullOrWhiteSpace(dto.FirstName) || string.IsNullOrWhiteSpace(dto.LastName)
                    || !MailAddress.TryCreate(dto.Email?.Trim(), out _))
                {
                    return Results.BadRequest("Names and a valid e-mail are required.");
                }

                if (store.FindUserByEmail(dto.Email!.Trim()) is not null)
                {
                    return Results.Conflict();
                }

                return Results.Ok(DataStore.ToDto(store.CreateUser(dto)));
            }
        });

        users.MapDelete("/{id}", (string id, string? fromUserId, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return Delete(store, context, id, fromUserId) is { } refused ? refused : Results.Ok();
            }
        });

        // Deletes each user it may and answers the ids deleted.
        users.MapDelete("", ([FromBody] string[] ids, string? fromUserId, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return Results.Ok(ids.Where(id => Delete(store, context, id, fromUserId) is null).ToArray());
            }
        });

        // The welcome or password mail, recorded; sent by an administrator of the user's tier or by the user.
        users.MapPost("/email/password", (SendPasswordEmailDto dto, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var caller = store.CurrentUser(context);
                var user = store.FindUserByEmail(dto.EmailAddress?.Trim());
                if (user is null)
                {
                    return Results.NotFound();
                }

                if (caller is null || (caller != user && !(DataStore.IsAdmin(caller) && DataStore.SameTier(caller.User.PcfCode, user.User.PcfCode))))
                {
                    return Results.Forbid();
                }

                store.SendPasswordEmail(user, dto.EmailType);
                return Results.Ok();
            }
        });

        var contacts = api.MapGroup("/contacts");

        contacts.MapGet("/{pcfCode}/primary", (string pcfCode, DataStore store) =>
        {
            lock (store.Sync)
            {
                return store.FindTier(pcfCode) is null ? Results.NotFound() : Results.Ok(store.PrimaryContactId(pcfCode));
            }
        });

        // The primary contact or an administrator hands the role to another user of the tier.
        contacts.MapPut("/primary/{fromContactId:int}/{toContactId?}", (int fromContactId, string? toContactId, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                if (!int.TryParse(toContactId, out var to))
                {
                    return Results.BadRequest("No new primary contact chosen.");
                }

                var caller = store.CurrentUser(context);
                var pcfCode = caller?.User.PcfCode;
                if (caller is null || (!DataStore.IsAdmin(caller) && caller.User.ContactId != fromContactId))
                {
                    return Results.Forbid();
                }

                if (store.PrimaryContactId(pcfCode) != fromContactId)
                {
                    return Results.Conflict();
                }

                if (store.FindUserByContactId(to) is not { } user || !DataStore.SameTier(user.User.PcfCode, pcfCode))
                {
                    return Results.NotFound();
                }

                store.SetPrimaryContactId(pcfCode!, to);
                return Results.Ok(to);
            }
        });
    }

    /// <summary>Deletes a login of the caller's tier; null when done, else why not (never oneself, never the primary contact).</summary>
    private static IResult? Delete(DataStore store, HttpContext context, string id, string? fromUserId)
    {
        var caller = store.CurrentUser(context);
        if (caller is null || caller.User.Id != fromUserId || !DataStore.IsAdmin(caller))
        {
            return Results.Forbid();
        }

        if (store.FindUserById(id) is not { } user || !DataStore.SameTier(user.User.PcfCode, caller.User.PcfCode))
        {
            return Results.NotFound();
        }

        if (user == caller || user.User.ContactId == store.PrimaryContactId(user.User.PcfCode))
        {
            return Results.Conflict();
        }

        store.Users.Remove(user);
        return null;
    }
}
