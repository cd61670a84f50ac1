/*
 * Grants the SaaS console requirement when, after tier loading, the tier service has a Tier whose
 * SaasTierType passes IsSaasUserConsole or IsRvdSaas. A missing tier or any other type fails the
 * requirement.
 */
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
        private readonly IUserService _userService;
        #endregion

        #region Constructor

        public SaasConsoleAuthorizationHandler(ITierService tierService, IUserService userService)
        {
            _tierService = tierService;
            _userService = userService;
        }
        #endregion

        #region Methode

        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, SaasConsoleAuthorizationRequirement requirement)
        {
            // The tier-loading task is awaited before the Tier null check, so the check sees the
            // loaded value.
            await _userService.WaitTiersLoadedTask;
            //Cleint Saas ou revendeur
            if (_tierService.Tier == null)
            {
                // A missing tier is denied before SaasTierType is consulted.
                context.Fail();
                return;
            }

            // Either test is enough. The else branch makes every other type fail explicitly rather
            // than leaving the requirement undecided.
            if (_tierService.SaasTierType.IsSaasUserConsole() || _tierService.SaasTierType.IsRvdSaas())
            {
                context.Succeed(requirement);
                return;
            }
            else
            {
                context.Fail();
                return;
            }
        }
        #endregion

    }
}
