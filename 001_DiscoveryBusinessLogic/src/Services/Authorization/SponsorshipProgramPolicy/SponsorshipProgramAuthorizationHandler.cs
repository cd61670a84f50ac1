using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.SponsorshipProgramPolicy
{
    public class SponsorshipProgramAuthorizationHandler : AuthorizationHandler<SponsorshipProgramAuthorizationRequirement>
    {
        private readonly IUserService _userService;

        public SponsorshipProgramAuthorizationHandler(IUserService userService)
        {
            _userService = userService;
        }

        [ExcludeFromCodeCoverage]
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, SponsorshipProgramAuthorizationRequirement requirement)
        {
            try
            {
                if (_userService.TierType.IsRevendeur())
                {
                    context.Succeed(requirement);
                    return Task.CompletedTask;
                }
                return Task.CompletedTask;
            }
            catch
            {
                context.Fail();
                return Task.CompletedTask;
            }
        }
    }

    public class SponsorshipProgramAuthorizationRequirement : IAuthorizationRequirement
    {
    }
}
