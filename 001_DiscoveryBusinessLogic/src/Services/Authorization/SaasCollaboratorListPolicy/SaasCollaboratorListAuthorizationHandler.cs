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
        private readonly ITierService _tierService;
        #endregion

        #region Constructor

        public SaasCollaboratorListAuthorizationHandler(ITierService tierService)
        {
            _tierService = tierService;
        }
        #endregion

        #region Methode
        [ExcludeFromCodeCoverage]
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, SaasCollaboratorListAuthorizationRequirement requirement)
        {
            try
            {
                // A missing tier refuses access before any tier type is read.
                if (_tierService.Tier is null)
                {
                    context.Fail();
                    return Task.CompletedTask;
                }

                // Each accepted type is tested in turn and grants on the first match. The order
                // does not change the outcome.
                if (_tierService.SaasTierType.IsExpertSaas())
                {
                    context.Succeed(requirement);
                    return Task.CompletedTask;
                }

                // An expired expert subscription keeps access to the list.
                if (_tierService.SaasTierType.IsExpiredExpertSaas())
                {
                    context.Succeed(requirement);
                    return Task.CompletedTask;
                }

                // Autonomous, administered and mixed clients are all admitted here, unlike the
                // folders rule, which leaves out administered clients.
                if (_tierService.SaasTierType.IsAutonomousSaasClient())
                {
                    context.Succeed(requirement);
                    return Task.CompletedTask;
                }


                if (_tierService.SaasTierType.IsAdministratedSaasClient())
                {
                    context.Succeed(requirement);
                    return Task.CompletedTask;
                }

                if (_tierService.SaasTierType.IsMixedSaasClient())
                {
                    context.Succeed(requirement);
                    return Task.CompletedTask;
                }

                if (_tierService.SaasTierType.IsRvdSaas())
                {
                    context.Succeed(requirement);
                    return Task.CompletedTask;
                }

                // Any tier type not listed above is refused.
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
