/*
 * Authorizes the "my folders" area from the tier service's SaasTierType, read after the user
 * service's tier-loading task completes. The handler requires a loaded tier, then accepts any of
 * five SaaS types through separate checks that each succeed and return. Everything else, including
 * any exception, fails the requirement.
 */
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
        private readonly IUserService _userService;
        #endregion

        #region Constructor

        public MyfoldersAuthorizationHandler(ITierService tierService, IUserService userService)
        {
            _tierService = tierService;
            _userService = userService;
        }
        #endregion

        #region Methode
        [ExcludeFromCodeCoverage]
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, MyfoldersAuthorizationRequirement requirement)
        {
            try
            {
                await _userService.WaitTiersLoadedTask;
                // Without a tier, no type test runs and access is denied.
                if (_tierService.Tier is null)
                {
                    context.Fail();
                    return;
                }

                // Accepted types are expert, expired expert, autonomous client, mixed client and
                // Rvd SaaS. Because each match returns immediately, the order of the checks does
                // not affect the outcome.
                if (_tierService.SaasTierType.IsExpertSaas())
                {
                    context.Succeed(requirement);
                    return;
                }

                // Expired expert tiers keep access here just like active ones.
                if (_tierService.SaasTierType.IsExpiredExpertSaas())
                {
                    context.Succeed(requirement);
                    return;
                }

                // Administrated SaaS clients are not among the accepted types here, although the
                // collaborator-list policy accepts them. For example, an administrated client is
                // denied this area but can still reach the collaborator list.
                if (_tierService.SaasTierType.IsAutonomousSaasClient())
                {
                    context.Succeed(requirement);
                    return;
                }

                if (_tierService.SaasTierType.IsMixedSaasClient())
                {
                    context.Succeed(requirement);
                    return;
                }

                // This is the last accepted type; a tier that matches none of the five tests falls
                // through to the Fail below.
                if (_tierService.SaasTierType.IsRvdSaas())
                {
                    context.Succeed(requirement);
                    return;
                }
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
