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
    protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, ProspectOrClientAuthorizationRequirement requirement)
    {
        try
        {
            if (_userService.TierType.IsProspect() || _userService.TierType.IsClient())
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

public class ProspectOrClientAuthorizationRequirement : IAuthorizationRequirement
{
}
