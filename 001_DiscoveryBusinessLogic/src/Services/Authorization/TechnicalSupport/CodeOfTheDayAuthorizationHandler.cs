/*
 * Grants the code-of-the-day requirement from roles alone. A user in the HotLine, Admin or Support
 * role succeeds and anyone else fails. An exception while reading the authentication state also
 * fails the requirement.
 */
using Discovery.Dto.Enumerations;
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.TechnicalSupport
{
    public class CodeOfTheDayAuthorizationHandler : AuthorizationHandler<CodeOfTheDayAuthorizationRequirement>
    {
        private readonly ITierService _tierService;
        private readonly AuthenticationStateProvider _authenticationStateProvider;

        public CodeOfTheDayAuthorizationHandler(ITierService tierService, AuthenticationStateProvider authenticationStateProvider)
        {
            _tierService = tierService;
            _authenticationStateProvider = authenticationStateProvider;
        }

        [ExcludeFromCodeCoverage]
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, CodeOfTheDayAuthorizationRequirement requirement)
        {
            try
            {
                // The user comes from the AuthenticationStateProvider, not from context.User.
                var authstate = await _authenticationStateProvider.GetAuthenticationStateAsync();
                var loggedInUser = authstate.User;


                // Roles are compared by Profile enum member names produced by ToString, and one
                // matching role is enough. For example, a user holding only Support passes.
                if (loggedInUser.IsInRole(Profile.HotLine.ToString()) || loggedInUser.IsInRole(Profile.Admin.ToString()) || loggedInUser.IsInRole(Profile.Support.ToString()))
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

    /// <summary>
    /// Marker requirement with no data.
    /// </summary>
    public class CodeOfTheDayAuthorizationRequirement : IAuthorizationRequirement
    {
    }
}
