/*
 * Authorizes the folder expert list only for tiers whose SaasTierType, from the tier service, is
 * administrated or mixed SaaS client. It first awaits the user service's tier-loading task and
 * then reads only tier-service values. A missing tier, any other type, or any exception fails the
 * requirement.
 */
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
        private readonly IUserService _userService;
        #endregion

        #region Constructor

        public FolderExpertListAuthorizationHandler(ITierService tierService, IUserService userService)
        {
            _tierService = tierService;
            _userService = userService;
        }
        #endregion

        #region Methode
        [ExcludeFromCodeCoverage]
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, FolderExpertListAuthorizationRequirement requirement)
        {
            try
            {
                await _userService.WaitTiersLoadedTask;
                // With no tier loaded, access is denied before any type test runs.
                if (_tierService.Tier is null)
                {
                    context.Fail();
                    return;
                }

                // The two accepted types are checked one after the other with identical outcomes,
                // so their order does not change the result. Each success returns at once so the
                // Fail below is never reached.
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

                context.Fail();
            }
            catch
            {
                // Any exception, whatever its type, is turned into a denial.
                context.Fail();
            }
        }
        #endregion

    }
}
