/*
 * Blocks two kinds of tier: expired expert SaaS tiers and administrated SaaS clients. Once the
 * tiers have loaded, a missing tier, either of those tier types, or any exception fails the
 * requirement. Every other tier passes.
 */
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services
{
    public class NotAdministratedOrExpiredExpertAuthorizationHandler : AuthorizationHandler<NotAdministratedOrExpiredExpertAuthorizationRequirement>
    {
        private readonly ITierService _tierService;
        private readonly IUserService _userService;

        public NotAdministratedOrExpiredExpertAuthorizationHandler(ITierService tierService, IUserService userService)
        {
            _tierService = tierService;
            _userService = userService;
        }
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, NotAdministratedOrExpiredExpertAuthorizationRequirement requirement)
        {
            try
            {
                await _userService.WaitTiersLoadedTask;
                // A null Tier counts as a denial, not a pass, so the SaasTierType checks below
                // only run once a tier is known.
                if (_tierService.Tier == null)
                {
                    context.Fail();
                    return;
                }
                if (_tierService.SaasTierType.IsExpiredExpertSaas() || _tierService.SaasTierType.IsAdministratedSaasClient())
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
