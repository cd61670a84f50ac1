using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.MyfoldersPolicy
{
    /// <summary>
    /// Documentation 'MyfoldersAuthorizationHandler'
    /// </summary>
    public class MyfoldersAuthorizationHandler : AuthorizationHandler<MyfoldersAuthorizationRequirement>
    {
        #region Atribute
        private readonly ITierService _tierService;
        #endregion

        #region Constructor

        public MyfoldersAuthorizationHandler(ITierService tierService)
        {
            _tierService = tierService;
        }
        #endregion

        #region Methode
        [ExcludeFromCodeCoverage]
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, MyfoldersAuthorizationRequirement requirement)
        {
            try
            {
                // A missing tier refuses access before any tier type is read.
                if (_tierService.Tier is null)
                {
                    context.Fail();
                    return Task.CompletedTask;
                }

                // Each accepted type grants on the first match. The order does not change the
                // outcome.
                if (_tierService.SaasTierType.IsExpertSaas())
                {
                    context.Succeed(requirement);
                    return Task.CompletedTask;
                }

                // An expired expert subscription keeps folder access.
                if (_tierService.SaasTierType.IsExpiredExpertSaas())
                {
                    context.Succeed(requirement);
                    return Task.CompletedTask;
                }

                // Autonomous and mixed clients are admitted, but administered clients fall through
                // to refusal.
                if (_tierService.SaasTierType.IsAutonomousSaasClient())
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
