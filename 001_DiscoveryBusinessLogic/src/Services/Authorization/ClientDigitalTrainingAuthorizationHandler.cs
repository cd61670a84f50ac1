using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization;

public class ClientDigitalTrainingAuthorizationHandler : AuthorizationHandler<ClientDigitalTrainingAuthorizationRequirement>
{
    private readonly IUserService _userService;

    public ClientDigitalTrainingAuthorizationHandler(IUserService userService)
    {
        _userService = userService;
    }

    [ExcludeFromCodeCoverage]
    protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, ClientDigitalTrainingAuthorizationRequirement requirement)
    {
        try
        {
            if (_userService.TierType.IsClient() || _userService.TierType.IsGrandCompte())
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

public class ClientDigitalTrainingAuthorizationRequirement : IAuthorizationRequirement
{
}
