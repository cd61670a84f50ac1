// Stand-in for the web API: the signed-in user's own account (api/v1/login/users updates), addresses, countries, subscriptions and company name.
using System.Net.Mail;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Dto;
using DiscoveryServer.Store;
using Privivan.Authentification.Dtos;
using Privivan.Authentification.Dtos.Users;
using SubscriptionsDtos;

namespace DiscoveryServer.Api;

public static class AccountEndpoints
{
    public static void MapAccount(this RouteGroupBuilder api, IEndpointRouteBuilder app)
    {
        var apiV2 = app.MapGroup("/api/v2")
            .RequireAuthorization(policy => policy.AddAuthenticationSchemes(JwtBearerDefaults.AuthenticationScheme).RequireAuthenticatedUser());
        var users = api.MapGroup("/login/users");

        // The user's own identity and phones; only an administrator changes roles.
        users.MapPut("", (UserDto dto, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var caller = store.CurrentUser(context);
                if (caller is null || (dto.Id != caller.User.Id && dto.ContactId != caller.User.ContactId))
                {
                    return Results.Forbid();
                }

                return Update(store, caller, dto, DataStore.IsAdmin(caller));
            }
        });

        // An administrator changes a colleague of the same tier: [user, admin].
        users.MapPut("/other", (UserDto[] dtos, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var caller = store.CurrentUser(context);
                if (dtos.Length != 2 || caller is null || !DataStore.IsAdmin(caller) || dtos[1].Id != caller.User.Id)
                {
                    return Results.Forbid();
                }

                var user = store.FindUserById(dtos[0].Id) ?? (dtos[0].ContactId is { } id ? store.FindUserByContactId(id) : null);
                if (user is null || !DataStore.SameTier(user.User.PcfCode, caller.User.PcfCode))
                {
                    return Results.NotFound();
                }

                var result = Update(store, user, dtos[0], true);
                if (result is IStatusCodeHttpResult { StatusCode: 204 })
                {
                    store.RecordMail(user.User.Email ?? "", "Vos informations ont été modifiées",
                        $"{caller.User.FirstName} {caller.User.LastName} a modifié vos informations (profil : {string.Join(", ", user.User.Roles)}).");
                }

                return result;
            }
        });

        // The login e-mail of the user whose password the form has just checked (the caller's own by
        // default); the confirmation goes to the new address.
        users.MapPut("/email", (UpdateEmailDto dto, string? returnUrl, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var user = store.CurrentUser(context) is { } signedIn ? store.ProvenUserOf(signedIn) : null;
                if (user is null)
                {
                    return Results.Forbid();
                }

                var email = dto.NewEmail?.Trim();
                if (string.IsNullOrEmpty(email) || !MailAddress.TryCreate(email, out _))
                {
                    return Results.BadRequest("Invalid e-mail.");
                }

                if (store.FindUserByEmail(email) is { } other && other != user)
                {
                    return Results.Conflict();
                }

                var old = user.User.Email ?? "";
                user.User.Email = email;
                store.SyncContact(user);
                store.RecordMail(email, "Confirmation de votre nouvelle adresse e-mail", $"Votre identifiant de connexion est désormais {email}. Retour : {returnUrl}");
                store.RecordMail(old, "Changement d'adresse e-mail", $"Votre identifiant de connexion a été remplacé par {email}.");
                return Results.Ok();
            }
        });

        // The password; LoginService escapes both values before sending them.
        users.MapPut("/password", (UpdatePasswordDto dto, string? returnUrl, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var caller = store.CurrentUser(context);
                if (caller is null)
                {
                    return Results.Forbid();
                }

                var actual = Uri.UnescapeDataString(dto.ActualPassword ?? "");
                var password = Uri.UnescapeDataString(dto.Password ?? "");
                if (actual != caller.Password)
                {
                    return Results.BadRequest("Wrong password.");
                }

                if (!PasswordHelper.IsValid(password))
                {
                    return Results.BadRequest("The password does not follow the rules.");
                }

                caller.Password = password;
                caller.User.PasswordSet = true;
                store.RecordMail(caller.User.Email ?? "", "Changement de mot de passe", $"Votre mot de passe a été modifié. Retour : {returnUrl}");
                return Results.Ok();
            }
        });

        // The mobile phone of the user whose password the form has just checked (the caller's own by default).
        users.MapPut("/tel", (UpdateMobilePhoneDto dto, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var user = store.CurrentUser(context) is { } signedIn ? store.ProvenUserOf(signedIn) : null;
                if (user is null)
                {
                    return Results.Forbid();
                }

                if (string.IsNullOrWhiteSpace(dto.MobilePhone) || dto.MobilePhone.Count(char.IsDigit) < 6)
                {
                    return Results.BadRequest("Invalid phone number.");
                }

                user.User.CellPhoneNumber = dto.MobilePhone.Trim();
                store.SyncContact(user);
                return Results.Ok();
            }
        });

        // The signed-in user's own password, or an administrator's colleague's (the colleague's page).
        users.MapPost("/password/check", (ValidatePasswordDto dto, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var caller = store.CurrentUser(context);
                var user = store.FindUserById(dto.UserId);
                if (caller is null || user is null || (user != caller && !(DataStore.IsAdmin(caller) && DataStore.SameTier(caller.User.PcfCode, user.User.PcfCode))))
                {
                    return Results.Forbid();
                }

                if (user.Password == dto.Password)
                {
                    store.ProvePassword(caller, user);
                }

                return Results.Ok(user.Password == dto.Password);
            }
        });

        MapAddresses(api);
        api.MapGet("/countries", (DataStore store) =>
        {
            lock (store.Sync)
            {
                return store.Data.Countries.Count == 0 ? Results.NoContent() : Results.Ok(DataStore.Copy(store.Data.Countries));
            }
        });

        MapSubscriptions(api);

        // Recorded with the requester's tier; the documents and the ticket came before.
        apiV2.MapPost("/tier/updateCompanyName", (UpdateCompanyNameDto dto, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var caller = store.CurrentUser(context);
                if (caller is null)
                {
                    return Results.Forbid();
                }

                if (string.IsNullOrWhiteSpace(dto.Email))
                {
                    return Results.BadRequest();
                }

                store.Data.CompanyNameRequests.Add(new StoredCompanyNameRequest { PcfCode = caller.User.PcfCode, Request = dto, RequestedAt = DateTime.UtcNow });
                store.RecordMail(dto.Email, "Demande de changement de raison sociale", "Votre demande de changement de raison sociale a bien été reçue.");
                return Results.Ok();
            }
        });
    }

    private static IResult Update(DataStore store, StoredUser user, UserDto dto, bool withRoles)
    {
        if (string.IsNullOrWhiteSpace(dto.FirstName) || string.IsNullOrWhiteSpace(dto.LastName))
        {
            return Results.BadRequest("First and last names are required.");
        }

        if (withRoles && dto.Roles.Length > 0)
        {
            // The tier keeps at least one administrator.
            var admins = store.Users.Count(u => DataStore.SameTier(u.User.PcfCode, user.User.PcfCode) && DataStore.IsAdmin(u));
            var staysAdmin = new UserModel { AllProfiles = dto.Roles.ToList() }.IsAdmin;
            if (DataStore.IsAdmin(user) && !staysAdmin && admins < 2)
            {
                return Results.Conflict("The last administrator can't give up that profile.");
            }

            user.User.Roles = dto.Roles;
        }

        user.User.Civility = dto.Civility;
        user.User.FirstName = dto.FirstName.Trim();
        user.User.LastName = dto.LastName.Trim();
        user.User.ProfessionalPhoneNumber = dto.ProfessionalPhoneNumber;
        store.SyncContact(user);
        return Results.NoContent();
    }

    /// <summary>AddressService: a tier's addresses, read by its users (or the expert managing it), changed by its administrators (or the managing tier's); the billing address also by its accounting users.</summary>
    private static void MapAddresses(RouteGroupBuilder api)
    {
        var addresses = api.MapGroup("/address");

        addresses.MapGet("/search", (string? q, string? type, int? limit, string? postcode, string? city, DataStore store) =>
        {
            lock (store.Sync)
            {
                var found = string.IsNullOrWhiteSpace(q) ? [] : store.SearchPlaces(type ?? "street", q, postcode, city).Take(limit ?? 5).ToList();
                return Results.Ok(new Discovery.Dto.Address.FeatureCollection { Features = found });
            }
        });

        addresses.MapGet("/{pcfCode}", (string pcfCode, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                return CanRead(store, context, pcfCode) ? Results.Ok(DataStore.Copy(store.AddressesOf(pcfCode).ToList())) : Results.Forbid();
            }
        });

        addresses.MapGet("/{pcfCode}/{adrType}", (string pcfCode, string adrType, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                if (!CanRead(store, context, pcfCode))
                {
                    return Results.Forbid();
                }

                return store.FindAddress(pcfCode, adrType) is { } address ? Results.Ok(DataStore.Copy(address)) : Results.NotFound();
            }
        });

        addresses.MapPut("/{pcfCode}", (string pcfCode, AddressModel address, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var caller = store.CurrentUser(context);
                var billing = address.AdrType == AddressService.AddressTypeToString(AddressTypes.Billing);
                if (caller is null || !(DataStore.IsAdmin(caller) || (billing && DataStore.IsAccounting(caller))) || !store.Manages(caller, pcfCode))
                {
                    return Results.Forbid();
                }

                var country = store.Data.Countries.FirstOrDefault(c => string.Equals(c.PayCode, address.PayCode?.Trim(), StringComparison.OrdinalIgnoreCase));
                if (string.IsNullOrWhiteSpace(address.AdrType) || string.IsNullOrWhiteSpace(address.AdrRue)
                    || string.IsNullOrWhiteSpace(address.AdrCp) || string.IsNullOrWhiteSpace(address.AdrVille) || country is null)
                {
                    return Results.BadRequest("Street, postal code, city and a known country are required.");
                }

                var stored = DataStore.Copy(address);
                stored.PcfCode = pcfCode;
                stored.PayCode = country.PayCode;
                stored.Country = country.PayNom;
                stored.Feature = null;
                stored.DtMaj = DateTime.UtcNow;
                store.Data.Addresses.RemoveAll(a => DataStore.SameTier(a.PcfCode, pcfCode) && a.AdrType == stored.AdrType);
                store.Data.Addresses.Add(stored);
                return Results.Ok();
            }
        });
    }

    /// <summary>A tier's own users, or those of the expert or reseller that manages it.</summary>
    private static bool CanRead(DataStore store, HttpContext context, string pcfCode)
        => store.CurrentUser(context)?.User.PcfCode is { } own
           && (DataStore.SameTier(own, pcfCode) || DataStore.SameTier(store.FindTier(pcfCode)?.ExpertPcfCode, own));

    /// <summary>PreferencesCenterService: a contact's subscriptions, read by the tier's users, saved by the contact or an administrator.</summary>
    private static void MapSubscriptions(RouteGroupBuilder api)
    {
        api.MapGet("/subscriptions", (int contactId, string? excludedCodes, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var contact = store.FindContact(contactId);
                if (contact is null)
                {
                    return Results.NotFound();
                }

                if (!DataStore.SameTier(store.CurrentUser(context)?.User.PcfCode, contact.PcfCode))
                {
                    return Results.Forbid();
                }

                var excluded = (excludedCodes ?? "").Trim('[', ']').Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries).ToHashSet();
                return Results.Ok(store.SubscriptionsOf(contactId, excluded).ToArray());
            }
        });

        api.MapPost("/subscriptions", (SubscriptionSaveDto[] dtos, HttpContext context, DataStore store) =>
        {
            lock (store.Sync)
            {
                var caller = store.CurrentUser(context);
                foreach (var dto in dtos)
                {
                    var contact = store.FindContact(dto.ContactId);
                    if (caller is null || contact is null || !DataStore.SameTier(caller.User.PcfCode, contact.PcfCode)
                        || (caller.User.ContactId != dto.ContactId && !DataStore.IsAdmin(caller)))
                    {
                        return Results.Forbid();
                    }

                    if (!store.Data.SubscriptionCatalog.Any(s => s.Category == dto.Category && s.Code == dto.Code))
                    {
                        return Results.Ok(new SubscriptionSaveResultDto { Success = false });
                    }
                }

                foreach (var dto in dtos)
                {
                    store.Data.Subscriptions.RemoveAll(s => s.ContactId == dto.ContactId && s.Category == dto.Category && s.Code == dto.Code);
                    store.Data.Subscriptions.Add(DataStore.Copy(dto));
                }

                return Results.Ok(new SubscriptionSaveResultDto { Success = true });
            }
        });
    }
}
