/*
 * Replaces the role claims that the base factory builds for a signed-in user with claims read
 * straight from the account's raw properties. Only users who already got at least one role claim
 * are touched. Each role is re-added under the claim type named in the authentication options.
 */
using System.Linq;
using System.Security.Claims;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication.Internal;

namespace Discovery.BusinessLogic.Services;

public class CustomUserFactory : AccountClaimsPrincipalFactory<RemoteUserAccount>
{
    public CustomUserFactory(IAccessTokenProviderAccessor accessor)
        : base(accessor)
    {
    }

    public override async ValueTask<ClaimsPrincipal> CreateUserAsync(RemoteUserAccount account,
                                                                     RemoteAuthenticationUserOptions options)
    {
        // The base factory builds the principal and its initial claims first; everything below
        // only rewrites the role claims on that result.
        var user = await base.CreateUserAsync(account, options);

        if (user.Identity.IsAuthenticated)
        {
            var identity = (ClaimsIdentity)user.Identity;
            var roleClaims = identity.FindAll(identity.RoleClaimType).ToArray();
            // If the base factory produced no role claims, the raw property is never read and the
            // user keeps no roles.
            if (roleClaims.Any())
            {
                // The existing claims are removed before re-adding so that the same role is not
                // held twice.
                foreach (var existingClaim in roleClaims)
                {
                    identity.RemoveClaim(existingClaim);
                }

                // The raw value is looked up under the identity's role claim type and may be
                // either a JSON array or a single JSON value.
                var array = account.AdditionalProperties[identity.RoleClaimType] as JsonElement?;

                if (array != null && array.Value.ValueKind == JsonValueKind.Array)
                {
                    // Each array element becomes its own claim: ["admin","user"] gives two role
                    // claims.
                    foreach (var element in array.Value.EnumerateArray())
                    {
                        identity.AddClaim(new Claim(options.RoleClaim, element.GetString()!));
                    }
                }
                else
                {
                    if (array != null)
                    {
                        // A non-array value is read as one string, giving exactly one role claim.
                        identity.AddClaim(new Claim(options.RoleClaim, array.Value.GetString()!));
                    }
                }
            }
        }

        return user;
    }
}
