/*
 * Grants its requirement only when the current user, read from the Blazor authentication state, is
 * in the Accounting role. Any exception while reading that state becomes a failure, so errors deny
 * access.
 */
using Discovery.Dto.Enumerations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using System.Diagnostics.CodeAnalysis;

namespace Discovery.BusinessLogic.Services
{
    public class IsAccountingAuthorizationHandler : AuthorizationHandler<IsAccountingAuthorizationRequirement>
    {
        private readonly AuthenticationStateProvider _authenticationStateProvider;

        public IsAccountingAuthorizationHandler(
            ITierService tierService, AuthenticationStateProvider authenticationStateProvider)
        {
            _authenticationStateProvider = authenticationStateProvider;
        }

        [ExcludeFromCodeCoverage]
        protected override async Task HandleRequirementAsync(
            AuthorizationHandlerContext context, IsAccountingAuthorizationRequirement requirement)
        {
            try
            {
                var user = (await _authenticationStateProvider.GetAuthenticationStateAsync()).User;
                // The role name used is the enum member's name, and a user without that role
                // fails. Fail marks the whole authorization as failed even if another handler
                // succeeds.
                if (!user.IsInRole(Profile.Accounting.ToString()))
                {
                    context.Fail();
                    return;
                }

                context.Succeed(requirement);
            }
            catch
            {
                context.Fail();
            }
        }
    }
}
