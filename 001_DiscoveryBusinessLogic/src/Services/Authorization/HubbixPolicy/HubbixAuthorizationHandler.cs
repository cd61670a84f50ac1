/*
 * Grants the Hubbix requirement only when, after tier loading, the user service has a CurrentUser
 * and its HasHubbixAccess flag is true. A missing user, a false flag or any exception fails the
 * requirement.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.HubbixPolicy
{
    /// <summary>
    /// Documentation 'HubbixAuthorizationHandler'
    /// </summary>
    public class HubbixAuthorizationHandler : AuthorizationHandler<HubbixAuthorizationRequirement>
    {
        #region Atribute
        private readonly IUserService _userService;
        #endregion

        #region Constructor

        public HubbixAuthorizationHandler(IUserService userService)
        {
            _userService = userService;
        }
        #endregion

        #region Methode
        [ExcludeFromCodeCoverage]
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, HubbixAuthorizationRequirement requirement)
        {
            try
            {
                await _userService.WaitTiersLoadedTask;
                // The null user check comes first, so the access flag is read only for a loaded
                // user.
                if (_userService.CurrentUser is null)
                {
                    context.Fail();
                    return;
                }

                // The flag alone decides for a loaded user.
                if (!_userService.HasHubbixAccess)
                {
                    context.Fail();
                    return;
                }

                // Reached only when both the user and flag checks pass.
                context.Succeed(requirement);
            }
            catch
            {
                // Exceptions of any kind become a denial.
                context.Fail();
            }
        }
        #endregion

    }
}
