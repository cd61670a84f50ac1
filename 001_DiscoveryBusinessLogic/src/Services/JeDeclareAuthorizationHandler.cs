using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services
{
    /// <summary>
    /// Decided from the authenticated user's flags only, with no tier or URL input.
    /// </summary>
    public class JeDeclareAuthorizationHandler : AuthorizationHandler<JeDeclareAuthorizationRequirement>
    {
        private readonly IUserService _userService;
        public JeDeclareAuthorizationHandler(IUserService userService)
        {
            _userService = userService;
        }
        protected override Task HandleRequirementAsync(
            AuthorizationHandlerContext context, JeDeclareAuthorizationRequirement requirement)
        {
            // Any one of the three flags is enough; every other user fails the requirement.
            if (_userService.AuthentifiedUser.IsAdmin || _userService.AuthentifiedUser.IsTechnical || _userService.AuthentifiedUser.IsTechnicalSales)
            {
                context.Succeed(requirement);
                return Task.CompletedTask;
            }
              
            context.Fail();
            return Task.CompletedTask;
        }
    }
}
