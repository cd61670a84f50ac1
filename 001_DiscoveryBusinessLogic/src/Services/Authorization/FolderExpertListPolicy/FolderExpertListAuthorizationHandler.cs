using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.FolderExpertListPolicy
{
    /// <summary>
    /// Documentation 'FolderExpertListAuthorizationHandler'
    /// </summary>
    public class FolderExpertListAuthorizationHandler : AuthorizationHandler<FolderExpertListAuthorizationRequirement>
    {
        #region Atribute
        private readonly ITierService _tierService;
        #endregion

        #region Constructor

        public FolderExpertListAuthorizationHandler(ITierService tierService)
        {
            _tierService = tierService;
        }
        #endregion

        #region Methode
        [ExcludeFromCodeCoverage]
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, FolderExpertListAuthorizationRequirement requirement)
        {
            try
            {
                // A missing tier refuses access before the tier type is read.
                if (_tierService.Tier is null)
                {
                    context.Fail();
                    return Task.CompletedTask;
                }

                // Experts, resellers and autonomous clients are not admitted here, which reverses
                // the folders rule for administered clients.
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

                // Every tier type other than administered or mixed client is refused.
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
