/*
 * Passes its requirement unless the current tier is an administrated SaaS client. After the tiers
 * have loaded, three checks run in order: no current user, no tier, then the administrated-client
 * test, and each one ends in Fail. An exception also fails the requirement.
 */
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services
{
    
    public class NotAdministratedSaasClientAuthorizationHandler : AuthorizationHandler<NotAdministratedSaasClientAuthorizationRequirement>
    {
        private readonly IUserService _userService;

        private readonly ITierService _tierService;
        public NotAdministratedSaasClientAuthorizationHandler(IUserService userService, ITierService tierService)
        {
            _userService = userService;
            _tierService = tierService;
        }
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, NotAdministratedSaasClientAuthorizationRequirement requirement)
        {
            try
            {
                await _userService.WaitTiersLoadedTask;
                // Unlike the expired-expert handler, this one also needs a current user object, so
                // a loaded tier alone is not enough.
                if (_userService.CurrentUser == null)
                {
                    context.Fail();
                    return;
                }

                if (_tierService.Tier == null)
                {
                    context.Fail();
                    return;
                }

                if (_tierService.SaasTierType.IsAdministratedSaasClient())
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
