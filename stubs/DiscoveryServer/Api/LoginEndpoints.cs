// Stand-in for the web API: the sign-in accounts (api/v1/login/users…), read by LoginService.
using DiscoveryServer.Store;

namespace DiscoveryServer.Api;

public static class LoginEndpoints
{
    public static void MapLogin(this RouteGroupBuilder api)
    {
        var users = api.MapGroup("/login/users");

        users.MapGet("/email/{email}", (string email, DataStore store) =>
        {
            lock (store.Sync)
            {
                return store.FindUserByEmail(email) is { } user ? Results.Ok(DataStore.ToDto(user)) : Results.NotFound();
            }
        });

        users.MapGet("/contactId/{contactId:int}", (int contactId, DataStore store) =>
        {
            lock (store.Sync)
            {
                return store.FindUserByContactId(contactId) is { } user ? Results.Ok(DataStore.ToDto(user)) : Results.NotFound();
            }
        });

        users.MapGet("/pcfCode/{contactId:int}", (int contactId, DataStore store) =>
        {
            lock (store.Sync)
            {
                return store.FindUserByContactId(contactId)?.User.PcfCode is { } pcfCode ? Results.Ok(pcfCode) : Results.NotFound();
            }
        });

        users.MapGet("/check/{email}", (string email, DataStore store) =>
        {
            lock (store.Sync)
            {
                return Results.Ok(store.FindUserByEmail(email) is not null);
            }
        });

        // The tier's users, optionally only those holding a role; 204 when there is none.
        users.MapGet("/{pcfCode}", (string pcfCode, string? role, DataStore store) =>
        {
            lock (store.Sync)
            {
                var found = store.Users
                    .Where(u => string.Equals(u.User.PcfCode, pcfCode, StringComparison.OrdinalIgnoreCase))
                    .Where(u => string.IsNullOrEmpty(role) || u.User.Roles.Contains(role, StringComparer.OrdinalIgnoreCase))
                    .Select(DataStore.ToDto)
                    .ToArray();
                return found.Length == 0 ? Results.NoContent() : Results.Ok(found);
            }
        });
    }
}
