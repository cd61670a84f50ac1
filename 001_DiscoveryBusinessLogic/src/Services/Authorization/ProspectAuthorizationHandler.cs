/*
 * Admits only users whose loaded tier type passes IsProspect, after awaiting the user service's
 * tier load. Every other tier type, and any exception from the wait or the check, fails the
 * requirement.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization;

public class ProspectAuthorizationHandler : AuthorizationHandler<ProspectAuthorizationRequirement>
{
    private readonly IUserService _userService;

    public ProspectAuthorizationHandler(IUserService userService)
    {
        _userService = userService;
    }

    [ExcludeFromCodeCoverage]
    protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, ProspectAuthorizationRequirement requirement)
    {
        try
        {
            await _userService.WaitTiersLoadedTask;
            if (_userService.TierType.IsProspect())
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

/// <summary>
/// Empty marker requirement that a policy names so this handler runs.
/// </summary>
public class ProspectAuthorizationRequirement : IAuthorizationRequirement
{
}
