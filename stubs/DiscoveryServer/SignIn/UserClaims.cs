// Stand-in for the sign-in service: the claims it gives about a user (id_token, userinfo).
using DiscoveryServer.Store;

namespace DiscoveryServer.SignIn;

/// <summary>
/// The claims that CustomUserFactory, AuthenticationService, UserService and the authorization
/// handlers read, built from the store as it stands (so a changed user shows at the next sign-in).
/// </summary>
public static class UserClaims
{
    public static Dictionary<string, object> For(DataStore store, StoredUser stored)
    {
        lock (store.Sync)
        {
            var user = stored.User;
            var tier = store.FindTier(user.PcfCode);
            var claims = new Dictionary<string, object>
            {
                ["sub"] = user.Id ?? "",
                ["email"] = user.Email ?? "",
                ["given_name"] = user.FirstName ?? "",
                ["family_name"] = user.LastName ?? "",
                ["name"] = $"{user.FirstName} {user.LastName}".Trim(),
                // Always an array: CustomUserFactory makes one role claim per entry.
                ["role"] = user.Roles.ToArray(),
                ["pcfCode"] = user.PcfCode ?? "",
                ["contactId"] = (user.ContactId ?? 0).ToString(),
                ["tierType"] = (tier?.TierType ?? default).ToString(),
                ["hasHubbixAccess"] = Flag(tier?.HasHubbixAccess),
                ["hasHorizonAccess"] = Flag(tier?.HasHorizonAccess),
                ["hasBackupService"] = Flag(tier?.HasBackupService),
            };

            if (!string.IsNullOrEmpty(tier?.SaasType))
            {
                claims["saasTierType"] = tier.SaasType;
            }
            if (!string.IsNullOrEmpty(user.CellPhoneNumber))
            {
                claims["phone_number"] = user.CellPhoneNumber;
            }
            if (!string.IsNullOrEmpty(user.ProfessionalPhoneNumber))
            {
                claims["deskPhoneNumber"] = user.ProfessionalPhoneNumber;
            }

            return claims;
        }
    }

    private static string Flag(bool? value) => value == true ? "true" : "false";
}
