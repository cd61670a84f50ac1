/*
 * Grants the requirement only when, after tier loading, the tier service has a Tier whose
 * SaasTierType is Rvd SaaS. It uses negative checks that fail early, so success is the final step
 * reached when neither check rejects. Any exception also fails the requirement.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.SaasPolicy
{
    /// <summary>
    /// Documentation 'SaasRvdCheckAuthorizationHandler'
    /// </summary>
    public class SaasRvdCheckAuthorizationHandler : AuthorizationHandler<SaasRvdCheckAuthorizationRequirement>
    {
        #region Atribute
        private readonly ITierService _tierService;
        private readonly IUserService _userService;
        #endregion

        #region Constructor

        public SaasRvdCheckAuthorizationHandler(ITierService tierService, IUserService userService)
        {
            _tierService = tierService;
            _userService = userService;
        }
        #endregion

        #region Methode
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, SaasRvdCheckAuthorizationRequirement requirement)
        {
            try
            {
                await _userService.WaitTiersLoadedTask;
                // A missing tier is rejected before the type is read.
                if (_tierService.Tier is null)
                {
                    context.Fail();
                    return;
                }
                // The test is inverted: any type other than Rvd SaaS fails here, expert SaaS
                // included.
                if (!_tierService.SaasTierType.IsRvdSaas())
                {
                    context.Fail();
                    return;
                }

                // Reached only for a loaded Rvd SaaS tier.
                context.Succeed(requirement);
            }
            catch
            {
                // Any exception becomes a denial.
                context.Fail();
            }
        }
        #endregion

    }
}
