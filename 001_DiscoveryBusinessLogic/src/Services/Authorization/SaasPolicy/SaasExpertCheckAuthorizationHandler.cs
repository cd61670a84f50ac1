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
        #endregion

        #region Constructor

        public SaasExpertCheckAuthorizationHandler(ITierService tierService)
        {
            _tierService = tierService;
        }
        #endregion

        #region Methode
        [ExcludeFromCodeCoverage]
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, SaasExpertCheckAuthorizationRequirement requirement)
        {
            try
            {
                // A missing tier refuses access before the tier type is read.
                if (_tierService.Tier is null)
                {
                    context.Fail();
                    return Task.CompletedTask;
                }

                // An expired expert subscription is let in as well as an active one.
                if (_tierService.SaasTierType.IsExpertSaas() || _tierService.SaasTierType.IsExpiredExpertSaas())
                {
                    context.Succeed(requirement);
                    return Task.CompletedTask;
                }
                else
                {
                    context.Fail();
                    return Task.CompletedTask;
                }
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
