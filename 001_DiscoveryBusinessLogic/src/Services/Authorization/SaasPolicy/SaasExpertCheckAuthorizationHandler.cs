/*
 * Grants the SaaS expert requirement when the tier service's SaasTierType is expert or expired
 * expert, read after the user service's tier-loading task completes. A missing tier, any other
 * type or any thrown exception fails the requirement.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.SaasPolicy
{
    /// <summary>
    /// Documentation 'SaasExpertCheckAuthorizationHandler'
    /// </summary>
    public class SaasExpertCheckAuthorizationHandler : AuthorizationHandler<SaasExpertCheckAuthorizationRequirement>
    {
        #region Atribute
        private readonly ITierService _tierService;
        private readonly IUserService _userService;
        #endregion

        #region Constructor

        public SaasExpertCheckAuthorizationHandler(ITierService tierService, IUserService userService)
        {
            _tierService = tierService;
            _userService = userService;
        }
        #endregion

        #region Methode
        [ExcludeFromCodeCoverage]
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, SaasExpertCheckAuthorizationRequirement requirement)
        {
            try
            {
                await _userService.WaitTiersLoadedTask;
                // Without a loaded tier, the type is never tested and access is denied.
                if (_tierService.Tier is null)
                {
                    context.Fail();
                    return;
                }

                // Expired expert tiers pass just like active ones. For example, an expired expert
                // is granted here, while an Rvd SaaS tier is refused.
                if (_tierService.SaasTierType.IsExpertSaas() || _tierService.SaasTierType.IsExpiredExpertSaas())
                {
                    context.Succeed(requirement);
                    return;
                }
                else
                {
                    // Every type other than the two expert variants fails, Rvd SaaS included.
                    context.Fail();
                    return;
                }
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
