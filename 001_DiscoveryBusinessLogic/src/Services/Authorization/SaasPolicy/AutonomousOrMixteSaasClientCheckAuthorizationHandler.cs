using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.SaasPolicy;

/// <summary>
/// Admits autonomous and mixed SaaS clients; every other outcome, including an exception or a tier
/// not loaded, fails the requirement.
/// </summary>
public class AutonomousOrMixteSaasClientCheckAuthorizationHandler : AuthorizationHandler<AutonomousOrMixteSaasClientCheckAuthorizationRequirement>
{
    private readonly ITierService _tierService;

    public AutonomousOrMixteSaasClientCheckAuthorizationHandler(ITierService tierService)
    {
        _tierService = tierService;
    }

    protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, AutonomousOrMixteSaasClientCheckAuthorizationRequirement requirement)
    {
        try
        {
            if (_tierService.Tier is null)
            {
                context.Fail();
                return Task.CompletedTask;
            }

            if (_tierService.SaasTierType.IsAutonomousSaasClient() || _tierService.SaasTierType.IsMixedSaasClient())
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
