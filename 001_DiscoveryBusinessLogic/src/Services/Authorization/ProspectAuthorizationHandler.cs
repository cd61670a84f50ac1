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
    protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, ProspectAuthorizationRequirement requirement)
    {
        try
        {
            if (_userService.TierType.IsProspect())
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

public class ProspectAuthorizationRequirement : IAuthorizationRequirement
{
}
