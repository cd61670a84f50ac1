/*
 * Grants the Horizon requirement only when, after tier loading, the user service has a CurrentUser
 * and its HasHorizonAccess flag is true. Each failed check fails immediately, and any exception
 * also fails the requirement.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Discovery.BusinessLogic.Services;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.HorizonPolicy
{
    /// <summary>
    /// Documentation 'HorizonAuthorizationHandler'
    /// </summary>
    public class HorizonAuthorizationHandler : AuthorizationHandler<HorizonAuthorizationRequirement>
    {
        #region Atribute
        private readonly IUserService _userService;
        #endregion

        #region Constructor

        public HorizonAuthorizationHandler(IUserService userService)
        {
            _userService = userService;
        }
        #endregion

        #region Methode
        [ExcludeFromCodeCoverage]
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, HorizonAuthorizationRequirement requirement)
        {
            try
            {
                await _userService.WaitTiersLoadedTask;
                // A null current user is rejected before the access flag is read.
                if (_userService.CurrentUser is null)
                {
                    context.Fail();
                    return;
                }

                // A loaded user without the flag is refused.
                if (!_userService.HasHorizonAccess)
                {
                    context.Fail();
                    return;
                }

                // Reached only when both checks above have passed.
                context.Succeed(requirement);
            }
            catch
            {
                // Any exception from waiting or reading the flags is turned into a denial.
                context.Fail();
            }

        }
        #endregion

    }
}
