/*
 * Grants the formation requirement when the user service's TierType is prospect, client or grand
 * compte, as tested by IsGrandCompte. The tier-loading task is awaited first, and every other type
 * or any thrown exception fails.
 */
using Privivan.Authentification.Dtos;
using Microsoft.AspNetCore.Authorization;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace Discovery.BusinessLogic.Services.Authorization.FormationPolicy
{
    /// <summary>
    /// Documentation 'FormationAuthorazitionHandler'
    /// </summary>
    public class FormationAuthorazitionHandler : AuthorizationHandler<FormationAuthorazitionRequirement>
    {
        #region Atribute
        private readonly IUserService _userService;
        #endregion

        #region Constructor

        public FormationAuthorazitionHandler(IUserService userService)
        {
            _userService = userService;
        }
        #endregion

        #region Methode
        [ExcludeFromCodeCoverage]
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, FormationAuthorazitionRequirement requirement)
        {
            try
            {
                // TierType is read only after this task finishes, so the test sees the loaded tier
                // rather than an initial value.
                await _userService.WaitTiersLoadedTask;
                // Any one of the three tests succeeds. Expert and revendeur types are not in this
                // list, unlike the customer-management policy.
                if (_userService.TierType.IsProspect() || _userService.TierType.IsClient() || _userService.TierType.IsGrandCompte())
                {
                    context.Succeed(requirement);
                    return;
                }

                context.Fail();
            }
            catch (Exception)
            {
                // Errors deny access rather than propagating out of the handler.
                context.Fail();
            }
        }
        #endregion



    }
}
