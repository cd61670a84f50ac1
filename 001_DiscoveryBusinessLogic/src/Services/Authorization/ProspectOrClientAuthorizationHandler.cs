/*
 * Admits users whose loaded tier type passes IsProspect or IsClient, after awaiting the user
 * service's tier load. Other tier types, and any exception, fail the requirement.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization;

public class ProspectOrClientAuthorizationHandler : AuthorizationHandler<ProspectOrClientAuthorizationRequirement>
{
    private readonly IUserService _userService;

    public ProspectOrClientAuthorizationHandler(IUserService userService)
    {
        _userService = userService;
    }

    [ExcludeFromCodeCoverage]
    protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, ProspectOrClientAuthorizationRequirement requirement)
    {
        try
        {
            await _userService.WaitTiersLoadedTask;
            // Either predicate is enough, so clients pass here as well as prospects, unlike the
            // prospect-only handler.
            if (_userService.TierType.IsProspect() || _userService.TierType.IsClient())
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

public class ProspectOrClientAuthorizationRequirement : IAuthorizationRequirement
{
}
