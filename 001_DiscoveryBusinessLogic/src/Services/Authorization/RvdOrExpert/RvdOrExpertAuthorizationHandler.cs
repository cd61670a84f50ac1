/*
 * Grants the combined requirement when the tier service's TierType is revendeur, integrateur or
 * expert. It waits for tier loading first, and every other type or any exception fails the
 * requirement.
 */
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
        private readonly IUserService _userService;

        public RvdOrExpertAuthorizationHandler(ITierService tierService, IUserService userService)
        {
            _tierService = tierService;
            _userService = userService;
        }

        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context,
        RvdOrExpertAuthorizationRequirement requirement)
        {
            try
            {
                // The account kind is read once the user is loaded (a direct visit decides before that).
                await _userService.WaitTiersLoadedTask;
                // Any one of the three tests suffices. Integrateur is accepted here although
                // neither the Rvd handler nor the expert handler accepts it. For example, an
                // integrateur tier passes this policy but fails both of those.
                if (_tierService.TierType.IsRevendeur() || _tierService.TierType.IsIntegrateur() || _tierService.TierType.IsExpert())
                {
                    context.Succeed(requirement);
                }
                else
                {
                    // No other tier type passes.
                    context.Fail();
                }
            }
            catch
            {
                // Any exception becomes a denial.
                context.Fail();
            }
        }
    }
}
