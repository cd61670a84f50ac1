/*
 * Admits users whose tier type, read from the tier service, passes IsRevendeur; other tier types
 * fail the requirement. It first awaits the user service's tier load and then fetches the
 * authentication state. An exception in either step also ends in the catch and fails.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.TechnicalSupport
{
    public class ActivationAuthorizationHandler : AuthorizationHandler<ActivationAuthorizationRequirement>
    {
        private readonly ITierService _tierService;
        private readonly IUserService _userService;
        private readonly AuthenticationStateProvider _authenticationStateProvider;

        public ActivationAuthorizationHandler(ITierService tierService, AuthenticationStateProvider authenticationStateProvider, IUserService userService)
        {
            _tierService = tierService;
            _userService = userService;
            _authenticationStateProvider = authenticationStateProvider;
        }

        [ExcludeFromCodeCoverage]
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, ActivationAuthorizationRequirement requirement)
        {
            try
            {
                // The tier service's TierType is read only after this await, so the user service's
                // tier load has finished before the decision is made.
                await _userService.WaitTiersLoadedTask;
                var authstate = await _authenticationStateProvider.GetAuthenticationStateAsync();
                var loggedInUser = authstate.User;

                if (_tierService.TierType.IsRevendeur())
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
    /// Empty marker requirement tied to this handler.
    /// </summary>
    public class ActivationAuthorizationRequirement : IAuthorizationRequirement
    {
    }
}
