/*
 * Authorizes the SaaS collaborator list from the tier service's SaasTierType after the user
 * service's tier-loading task completes. The handler denies when no tier is loaded and then tries
 * six accepted SaaS types in turn, succeeding and returning on the first match. No match, or any
 * exception, fails the requirement.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.SaasCollaboratorListPolicy
{
    /// <summary>
    /// Documentation 'SaasCollaboratorListAuthorizationHandler'
    /// </summary>
    public class SaasCollaboratorListAuthorizationHandler : AuthorizationHandler<SaasCollaboratorListAuthorizationRequirement>
    {
        #region Atribute
        /// <summary>
        /// Holds the Tier and SaasTierType read after the wait.
        /// </summary>
        private readonly ITierService _tierService;
        private readonly IUserService _userService;
        #endregion

        #region Constructor

        public SaasCollaboratorListAuthorizationHandler(ITierService tierService, IUserService userService)
        {
            _tierService = tierService;
            _userService = userService;
        }
        #endregion

        #region Methode
        [ExcludeFromCodeCoverage]
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, SaasCollaboratorListAuthorizationRequirement requirement)
        {
            try
            {
                // Tier values are read only after this task has finished.
                await _userService.WaitTiersLoadedTask;
                // A missing tier ends the check before any SaasTierType test.
                if (_tierService.Tier is null)
                {
                    context.Fail();
                    return;
                }

                // Accepted types are expert, expired expert, autonomous client, administrated
                // client, mixed client and Rvd SaaS. This is the widest set among the SaaS
                // policies here. The early returns make the order of the checks irrelevant to the
                // result.
                if (_tierService.SaasTierType.IsExpertSaas())
                {
                    context.Succeed(requirement);
                    return;
                }

                if (_tierService.SaasTierType.IsExpiredExpertSaas())
                {
                    context.Succeed(requirement);
                    return;
                }

                if (_tierService.SaasTierType.IsAutonomousSaasClient())
                {
                    context.Succeed(requirement);
                    return;
                }


                // Administrated clients are accepted here but not by the my-folders policy. For
                // example, an administrated client passes this check and never reaches the mixed
                // or Rvd tests.
                if (_tierService.SaasTierType.IsAdministratedSaasClient())
                {
                    context.Succeed(requirement);
                    return;
                }

                if (_tierService.SaasTierType.IsMixedSaasClient())
                {
                    context.Succeed(requirement);
                    return;
                }

                // Rvd SaaS is the final accepted type; anything else falls through to the Fail
                // below.
                if (_tierService.SaasTierType.IsRvdSaas())
                {
                    context.Succeed(requirement);
                    return;
                }

                // Reached only when no accepted type matched.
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
