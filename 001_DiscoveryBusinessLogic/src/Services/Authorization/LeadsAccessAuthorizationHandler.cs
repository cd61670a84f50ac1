/*
 * Grants leads access when the loaded tier has IsRvdG01 or IsRvdG10 set, after waiting for the
 * user service to load tiers. Any other tier fails the requirement.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization;

public class LeadsAccessAuthorizationHandler : AuthorizationHandler<LeadsAccessAuthorizationRequirement>
{
    private readonly IUserService _userService;

    public LeadsAccessAuthorizationHandler(IUserService userService)
    {
        _userService = userService;
    }

    [ExcludeFromCodeCoverage]
    protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, LeadsAccessAuthorizationRequirement requirement)
    {
        try
        {
            await _userService.WaitTiersLoadedTask;
            // Reads flags on the Tier object itself rather than on TierType. A null Tier throws
            // here and lands in the catch, which fails the requirement.
            if (_userService.Tier.IsRvdG01 || _userService.Tier.IsRvdG10)
            {
                context.Succeed(requirement);
                return;
            }

            context.Fail();
        }
        catch
        {
            context.Fail();
        }
    }
}
