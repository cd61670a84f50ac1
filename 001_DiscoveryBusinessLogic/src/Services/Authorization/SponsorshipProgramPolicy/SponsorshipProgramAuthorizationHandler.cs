/*
 * Admits users whose loaded tier type passes IsRevendeur to the sponsorship program requirement,
 * after awaiting the user service's tier load.
 */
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
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, SponsorshipProgramAuthorizationRequirement requirement)
        {
            try
            {
                await _userService.WaitTiersLoadedTask;
                // For other tier types neither Succeed nor Fail is called. The requirement stays
                // unmet, so the policy is not satisfied unless another handler succeeds it; only
                // an exception triggers an explicit Fail.
                if (_userService.TierType.IsRevendeur())
                {
                    context.Succeed(requirement);
                    return;
                }
            }
            catch
            {
                context.Fail();
            }
        }
    }

    public class SponsorshipProgramAuthorizationRequirement : IAuthorizationRequirement
    {
    }
}
