/*
 * Guards the my-softwares-and-services requirement with a deny list. Once tiers are loaded, the
 * Prospect, PREMIUM and GOLD tier types are refused and every other tier type is admitted. An
 * exception during the wait or the comparison fails the requirement.
 */
using Privivan.Authentification.Dtos;
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Configuration;

namespace Discovery.BusinessLogic.Services.Authorization.SoftwaresAndServices
{
    public class MySoftwaresAndServicesAuthorizationHandler : AuthorizationHandler<MySoftwaresAndServicesAuthorizationRequirement>
    {
        private readonly IUserService _userService;
        private readonly IConfiguration _configuration;

        public MySoftwaresAndServicesAuthorizationHandler(IUserService userService, IConfiguration configuration)
        {
            _userService = userService;
            _configuration = configuration;
        }

        [ExcludeFromCodeCoverage]
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, MySoftwaresAndServicesAuthorizationRequirement requirement)
        {
            try
            {
                // This must complete before TierType is compared, so the comparison uses the
                // loaded value.
                await _userService.WaitTiersLoadedTask;
                // Tier Type is Prospect or Premium or Gold => Can't access page
                if (_userService.TierType == TierType.Prospect || _userService.TierType == TierType.PREMIUM || _userService.TierType == TierType.GOLD)
                {
                    context.Fail();
                    return;
                };

                // The default is to allow. Any tier type not compared above, including values this
                // handler does not know about, reaches this Succeed.
                context.Succeed(requirement);
            }
            catch
            {
                context.Fail();
            }
        }
    }

    public class MySoftwaresAndServicesAuthorizationRequirement : IAuthorizationRequirement
    {
    }
}
