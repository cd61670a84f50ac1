/*
 * Grants the accounting requirement when the user from the AuthenticationStateProvider holds the
 * Light or Admin role. Any other user, and any exception while reading the authentication state,
 * fails the requirement.
 */
using Discovery.Dto.Enumerations;
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization;

public class AccountingAuthorizationHandler : AuthorizationHandler<AccountingAuthorizationRequirement>
{
    private readonly AuthenticationStateProvider _authenticationStateProvider;

    public AccountingAuthorizationHandler(ITierService tierService,
        AuthenticationStateProvider authenticationStateProvider)
    {
        _authenticationStateProvider = authenticationStateProvider;
    }

    [ExcludeFromCodeCoverage]
    protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context,
        AccountingAuthorizationRequirement requirement)
    {
        try
        {
            // The principal comes from the component authentication state, not from context.User,
            // so the check follows the user that the provider reports.
            var authstate = await _authenticationStateProvider.GetAuthenticationStateAsync();
            var loggedInUser = authstate.User;
            // Role names are the Profile enum member names produced by ToString, so renaming a
            // member changes the role string checked here.
            if (loggedInUser.IsInRole(Profile.Light.ToString()))
            {
                context.Succeed(requirement);
                return;
            }

            if (loggedInUser.IsInRole(Profile.Admin.ToString()))
            {
                context.Succeed(requirement);
                return;
            }

            context.Fail();
        }
        catch
        {
            context.Fail();
        }
    }
}
