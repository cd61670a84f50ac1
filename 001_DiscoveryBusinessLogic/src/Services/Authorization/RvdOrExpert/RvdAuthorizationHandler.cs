/*
 * Grants the Rvd requirement when the tier service's TierType is revendeur, tested after the user
 * service's tier-loading task completes. Any other type or any thrown exception fails the
 * requirement.
 */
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
        /// <summary>
        /// Provides the TierType tested below. The user service only supplies the task to await.
        /// </summary>
        private readonly ITierService _tierService;
        private readonly IUserService _userService;

        public RvdAuthorizationHandler(ITierService tierService, IUserService userService)
        {
            _tierService = tierService;
            _userService = userService;
        }

        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context,
            RvdAuthorizationRequirement requirement)
        {
            try
            {
                await _userService.WaitTiersLoadedTask;
                // This single test decides the result: a revendeur succeeds, and every other type,
                // integrateur included, fails.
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
                // Errors while waiting or testing deny access.
                context.Fail();
            }
        }
    }
}
