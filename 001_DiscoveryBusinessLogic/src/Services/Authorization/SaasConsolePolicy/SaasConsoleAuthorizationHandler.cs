using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.SaasConsolePolicy
{
    /// <summary>
    /// Documentation 'SaasConsoleAuthorizationHandler'
    /// </summary>
    public class SaasConsoleAuthorizationHandler : AuthorizationHandler<SaasConsoleAuthorizationRequirement>
    {
        #region Atribute
        private readonly ITierService _tierService;
        #endregion

        #region Constructor

        public SaasConsoleAuthorizationHandler(ITierService tierService)
        {
            _tierService = tierService;
        }
        #endregion

        #region Methode

        /// <summary>
        /// This method has no try/catch, so an exception from the tier service propagates instead
        /// of refusing access.
        /// </summary>
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, SaasConsoleAuthorizationRequirement requirement)
        {
            //Cleint Saas ou revendeur
            if (_tierService.Tier == null)
            {
                context.Fail();
                return Task.CompletedTask;
            }

            // Either condition is enough to grant access.
            if (_tierService.SaasTierType.IsSaasUserConsole() || _tierService.SaasTierType.IsRvdSaas())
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
        #endregion

    }
}
