using System.Threading.Tasks;
using Privivan.Authentification.Dtos;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.RvdOrExpert
{
    /// <summary>
    /// Documentation 'RvdAuthorizationHandler'
    /// </summary>
    public class RvdAuthorizationHandler : AuthorizationHandler<RvdAuthorizationRequirement>
    {
        private readonly ITierService _tierService;

        public RvdAuthorizationHandler(ITierService tierService)
        {
            _tierService = tierService;
        }

        /// <summary>
        /// Declared async with no await, so it completes at once.
        /// </summary>
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context,
            RvdAuthorizationRequirement requirement)
        {
            try
            {
                // There is no null check on the tier. Any exception while reading it is caught and
                // refuses access.
                if (_tierService.TierType.IsRevendeur())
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
