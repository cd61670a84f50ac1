using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.TechnicalSupport
{
    public class TechnicalSupportAuthorizationHandler : AuthorizationHandler<TechnicalSupportAuthorizationRequirement>
    {
        private readonly IUserService _userService;

        public TechnicalSupportAuthorizationHandler(IUserService userService)
        {
            _userService = userService;
        }

        [ExcludeFromCodeCoverage]
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, TechnicalSupportAuthorizationRequirement requirement)
        {
            try
            {
                if (_userService.TierType.IsExpert() || _userService.TierType.IsRevendeur())
                {
                    context.Succeed(requirement);
                    return Task.CompletedTask;
                }

                context.Fail();
                return Task.CompletedTask;
            }
            catch
            {
                context.Fail();
                return Task.CompletedTask;
            }
        }
    }

    public class TechnicalSupportAuthorizationRequirement : IAuthorizationRequirement
    {
    }
}
