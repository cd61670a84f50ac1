using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.ClientPolicy;

/// <summary>
/// Admits autonomous SaaS clients and SaaS resellers; every other outcome, including an exception
/// or a tier not loaded, fails the requirement.
/// </summary>
public class AutonomousOrRvdClientAuthorizationHandler : AuthorizationHandler<AutonomousOrRvdClientAuthorizationRequirement>
{
    private readonly ITierService _tierService;

    public AutonomousOrRvdClientAuthorizationHandler(ITierService tierService)
    {
        _tierService = tierService;
    }

    protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, AutonomousOrRvdClientAuthorizationRequirement requirement)
    {
        try
        {
            if (_tierService.Tier is null)
            {
                context.Fail();
                return Task.CompletedTask;
            }

            if (_tierService.SaasTierType.IsAutonomousSaasClient() || _tierService.SaasTierType.IsRvdSaas())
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
