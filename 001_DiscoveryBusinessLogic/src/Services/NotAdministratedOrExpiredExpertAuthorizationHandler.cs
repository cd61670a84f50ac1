using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services
{
    public class NotAdministratedOrExpiredExpertAuthorizationHandler : AuthorizationHandler<NotAdministratedOrExpiredExpertAuthorizationRequirement>
    {
        private readonly ITierService _tierService;

        public NotAdministratedOrExpiredExpertAuthorizationHandler(ITierService tierService)
        {
            _tierService = tierService;
        }
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, NotAdministratedOrExpiredExpertAuthorizationRequirement requirement)
        {
            try
            {
                // With no tier loaded the type checks below cannot be trusted, so access is
                // refused first.
                if (_tierService.Tier == null)
                {
                    context.Fail();
                    return Task.CompletedTask;
                }
                // Either an expired expert tier or an administrated client tier blocks access; all
                // other tier types pass.
                if (_tierService.SaasTierType.IsExpiredExpertSaas() || _tierService.SaasTierType.IsAdministratedSaasClient())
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
