/*
 * Reads the current user from the authentication state and succeeds the requirement when that user
 * is in any of the three administrator roles, matched by the enum member names; otherwise, or on
 * any exception, the context fails.
 */
using Discovery.Dto.Enumerations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using System.Diagnostics.CodeAnalysis;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Grants access only to users holding an administrator role (the roles UserModel.IsAdmin counts).
/// </summary>
public class AdminCheckAuthorizationHandler : AuthorizationHandler<AdminCheckAuthorizationRequirement>
{
    /// <summary>
    /// Role strings come from Profile.ToString(), so renaming one of these enum members changes the
    /// role name checked.
    /// </summary>
    private static readonly Profile[] AdminProfiles = { Profile.Admin, Profile.Administrator, Profile.Discovery_Administrator };

    private readonly AuthenticationStateProvider _authenticationStateProvider;

    public AdminCheckAuthorizationHandler(AuthenticationStateProvider authenticationStateProvider)
    {
        _authenticationStateProvider = authenticationStateProvider;
    }

    [ExcludeFromCodeCoverage]
    protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context,
        AdminCheckAuthorizationRequirement requirement)
    {
        // Any exception while reading the authentication state counts as a failed check.
        try
        {
            var user = (await _authenticationStateProvider.GetAuthenticationStateAsync()).User;

            if (AdminProfiles.Any(profile => user.IsInRole(profile.ToString())))
            {
                context.Succeed(requirement);
                return;
            }

            // Fail fails the whole authorization, even if another handler succeeds the same
            // requirement.
            context.Fail();
        }
        catch
        {
            context.Fail();
        }
    }
}
