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
        #endregion

        #region Constructor

        public SaasExpertOrSaasRvdCheckAuthorizationHandler(ITierService tierService)
        {
            _tierService = tierService;
        }
        #endregion

        #region Methode
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, SaasExpertOrSaasRvdCheckAuthorizationRequirement requirement)
        {
            try
            {
                // A missing tier refuses access before any tier type is checked.
                if (_tierService.Tier is null)
                {
                    context.Fail();
                    return Task.CompletedTask;
                }

                if (_tierService.SaasTierType.IsExpertSaas() || _tierService.SaasTierType.IsExpiredExpertSaas())
                {
                    context.Succeed(requirement);
                    return Task.CompletedTask;
                }

                // Checked only after the expert test fails; both branches grant the same way, so
                // their order does not change the result.
                if (_tierService.SaasTierType.IsRvdSaas())
                {
                    context.Succeed(requirement);
                    return Task.CompletedTask;
                }
                context.Fail();
                return Task.CompletedTask;
            }
            catch
            {
                context.Fail();
                return Task.CompletedTask;
            }
        }
        #endregion

    }
}
