/*
 * Grants the requirement when the tier service's SaasTierType is expert, expired expert or Rvd
 * SaaS, checked after the user service's tier-loading task completes. It accepts the union of the
 * two narrower SaaS expert and Rvd checks. A missing tier, any other type or any exception fails
 * the requirement.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Discovery.BusinessLogic.Services;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.SaasPolicy
{
    /// <summary>
    /// documentation 'SaasExpertOrSaasRvdCheckAuthorizationHandler'
    /// </summary>
    public class SaasExpertOrSaasRvdCheckAuthorizationHandler : AuthorizationHandler<SaasExpertOrSaasRvdCheckAuthorizationRequirement>
    {
        #region Atribute
        private readonly ITierService _tierService;
        private readonly IUserService _userService;
        #endregion

        #region Constructor

        public SaasExpertOrSaasRvdCheckAuthorizationHandler(ITierService tierService, IUserService userService)
        {
            _tierService = tierService;
            _userService = userService;
        }
        #endregion

        #region Methode
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, SaasExpertOrSaasRvdCheckAuthorizationRequirement requirement)
        {
            try
            {
                // Tier values are read only after loading has finished.
                await _userService.WaitTiersLoadedTask;
                // Without a tier, the handler fails before any type test.
                if (_tierService.Tier is null)
                {
                    context.Fail();
                    return;
                }

                // Both expert variants are accepted, and success returns at once so the Fail below
                // cannot override it.
                if (_tierService.SaasTierType.IsExpertSaas() || _tierService.SaasTierType.IsExpiredExpertSaas())
                {
                    context.Succeed(requirement);
                    return;
                }

                // Rvd SaaS is tested separately but has the same outcome. For example, a mixed
                // SaaS client matches neither test and falls through to the Fail.
                if (_tierService.SaasTierType.IsRvdSaas())
                {
                    context.Succeed(requirement);
                    return;
                }
                context.Fail();
            }
            catch
            {
                // Any exception is turned into a denial.
                context.Fail();
            }
        }
        #endregion

    }
}
