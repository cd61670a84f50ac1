/*
 * Grants the autonomous SaaS client requirement only when tier data has finished loading, a tier
 * is set and its SaaS tier type reports an autonomous client. Every other outcome fails the
 * requirement, including any exception.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services;

public class
    AutonomousSaasClientAuthorizationHandler : AuthorizationHandler<AutonomousSaasClientAuthorizationRequirement>
{
    private readonly ITierService _tierService;
    private readonly IUserService _userService;

    public AutonomousSaasClientAuthorizationHandler(ITierService tierService, IUserService userService)
    {
        _tierService = tierService;
        _userService = userService;
    }

    protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context,
        AutonomousSaasClientAuthorizationRequirement requirement)
    {
        try
        {
            // Awaited before any check so that Tier and SaasTierType are read after loading, not
            // while still unset.
            await _userService.WaitTiersLoadedTask;
            if (_tierService.Tier is null)
            {
                context.Fail();
                return;
            }

            if (_tierService.SaasTierType.IsAutonomousSaasClient())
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
