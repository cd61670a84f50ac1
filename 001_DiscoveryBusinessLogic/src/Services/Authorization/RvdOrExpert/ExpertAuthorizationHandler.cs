/*
 * Grants the expert requirement when the tier service's TierType is expert. It reads this after
 * awaiting the user service's tier-loading task, and any other type or any exception fails the
 * requirement.
 */
using System.Threading.Tasks;
using Privivan.Authentification.Dtos;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.RvdOrExpert
{
    /// <summary>
    /// Documentation 'ExpertAuthorizationHandler'
    /// </summary>
    public class ExpertAuthorizationHandler : AuthorizationHandler<ExpertAuthorizationRequirement>
    {
        /// <summary>
        /// Source of the TierType that is tested. The user service is used here only for the wait.
        /// </summary>
        private readonly ITierService _tierService;
        private readonly IUserService _userService;

        public ExpertAuthorizationHandler(ITierService tierService, IUserService userService)
        {
            _tierService = tierService;
            _userService = userService;
        }

        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context,
            ExpertAuthorizationRequirement requirement)
        {
            try
            {
                // The wait comes first so that the tier service's TierType is read after loading
                // rather than before it.
                await _userService.WaitTiersLoadedTask;
                // Exactly one type is accepted. An if/else without early returns is enough,
                // because only one of Succeed or Fail can run.
                if (_tierService.TierType.IsExpert())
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
                // Any exception, whatever its type, is turned into a denial.
                context.Fail();
            }
        }
    }
}
