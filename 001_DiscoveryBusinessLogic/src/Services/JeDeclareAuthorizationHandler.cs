/*
 * Lets admins, technical users and technical sales users pass its requirement, after waiting for
 * the user's tiers to finish loading.
 */
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services
{
    public class JeDeclareAuthorizationHandler : AuthorizationHandler<JeDeclareAuthorizationRequirement>
    {
        private readonly IUserService _userService;
        public JeDeclareAuthorizationHandler(IUserService userService)
        {
            _userService = userService;
        }
        protected override async Task HandleRequirementAsync(
            AuthorizationHandlerContext context, JeDeclareAuthorizationRequirement requirement)
        {
            // The flags are read once the user is loaded (a direct visit decides before that).
            await _userService.WaitTiersLoadedTask;
            // The property pattern also covers a null user: with no loaded user the code goes
            // straight to Fail, as it does for a user with none of the three flags.
            if (_userService.AuthentifiedUser is { } user && (user.IsAdmin || user.IsTechnical || user.IsTechnicalSales))
            {
                context.Succeed(requirement);
                return;
            }
              
            context.Fail();
        }
    }
}
