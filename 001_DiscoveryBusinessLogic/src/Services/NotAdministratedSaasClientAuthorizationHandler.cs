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
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, NotAdministratedSaasClientAuthorizationRequirement requirement)
        {
            try
            {
                // Fails before any tier lookup when no current user is loaded.
                if (_userService.CurrentUser == null)
                {
                    context.Fail();
                    return Task.CompletedTask;
                }

                // A missing tier also denies access, so the type check only runs on a loaded tier.
                if (_tierService.Tier == null)
                {
                    context.Fail();
                    return Task.CompletedTask;
                }

                // Only the administrated client tier type is blocked here; expired expert tiers
                // still pass.
                if (_tierService.SaasTierType.IsAdministratedSaasClient())
                {
                    context.Fail();
                    return Task.CompletedTask;
                }

                context.Succeed(requirement);
                return Task.CompletedTask;
            }
            catch
            {
                context.Fail();
                return Task.CompletedTask;
            }
        }

    }
}
