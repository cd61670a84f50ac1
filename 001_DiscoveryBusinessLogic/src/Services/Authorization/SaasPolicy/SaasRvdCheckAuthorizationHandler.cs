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
        #endregion

        #region Constructor

        public SaasRvdCheckAuthorizationHandler(ITierService tierService)
        {
            _tierService = tierService;
        }
        #endregion

        #region Methode
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, SaasRvdCheckAuthorizationRequirement requirement)
        {
            try
            {
                // A missing tier refuses access before the tier type is read.
                if (_tierService.Tier is null)
                {
                    context.Fail();
                    return Task.CompletedTask;
                }
                // Every tier type other than reseller is refused.
                if (!_tierService.SaasTierType.IsRvdSaas())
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
        #endregion

    }
}
