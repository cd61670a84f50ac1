using System.Threading.Tasks;
using Privivan.Authentification.Dtos;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.RvdOrExpert
{
    /// <summary>
    /// Documentation 'RvdOrExpertAuthorizationHandler'
    /// </summary>
    public class RvdOrExpertAuthorizationHandler : AuthorizationHandler<RvdOrExpertAuthorizationRequirement>
    {
        private readonly ITierService _tierService;

        public RvdOrExpertAuthorizationHandler(ITierService tierService)
        {
            _tierService = tierService;
        }

        /// <summary>
        /// Declared async with no await, so it completes at once.
        /// </summary>
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context,
        RvdOrExpertAuthorizationRequirement requirement)
        {
            try
            {
                // Integrators are admitted here even though the rule name lists only resellers and
                // experts.
                if (_tierService.TierType.IsRevendeur() || _tierService.TierType.IsIntegrateur() || _tierService.TierType.IsExpert())
                {
                    context.Succeed(requirement);
                }
                else
                {
                    context.Fail();
                }
            }
            catch
            {
                context.Fail();
            }
        }
    }
}
