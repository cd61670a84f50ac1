using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Admits a user only when their tier marks them as an autonomous SaaS client; every other outcome,
/// including an exception, fails the requirement.
/// </summary>
public class
    AutonomousSaasClientAuthorizationHandler : AuthorizationHandler<AutonomousSaasClientAuthorizationRequirement>
{
    private readonly ITierService _tierService;

    public AutonomousSaasClientAuthorizationHandler(ITierService tierService)
    {
        _tierService = tierService;
    }

    protected override Task HandleRequirementAsync(AuthorizationHandlerContext context,
        AutonomousSaasClientAuthorizationRequirement requirement)
    {
        try
        {
            // With no tier loaded, the tier type is not checked at all.
            if (_tierService.Tier is null)
            {
                context.Fail();
                return Task.CompletedTask;
            }

            if (_tierService.SaasTierType.IsAutonomousSaasClient())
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
