/*
 * Grants the online-backup requirement only when, after tier loading, the user service has a
 * CurrentUser whose HasBackupService flag is true. Otherwise it fails the requirement.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.OnlineBackupPolicy
{
    /// <summary>
    /// Documentation 'OnlineBackupAuthorizationHandler'
    /// </summary>
    public class OnlineBackupAuthorizationHandler : AuthorizationHandler<OnlineBackupAuthorizationRequirement>
    {
        #region Atribute
        private readonly IUserService _userService;
        #endregion

        #region Constructor

        public OnlineBackupAuthorizationHandler(IUserService userService)
        {
            _userService = userService;
        }
        #endregion

        #region Methode
        [ExcludeFromCodeCoverage]
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, OnlineBackupAuthorizationRequirement requirement)
        {
            await _userService.WaitTiersLoadedTask;
            // The OR short-circuits: when CurrentUser is null, HasBackupService is never read. For
            // example, a null user and a true flag still fail.
            if (_userService.CurrentUser is null || !_userService.HasBackupService)
            {
                context.Fail();
                return;
            }

            // Reached only with a loaded user who has the backup service.
            context.Succeed(requirement);
        } 
        #endregion

    }
}
