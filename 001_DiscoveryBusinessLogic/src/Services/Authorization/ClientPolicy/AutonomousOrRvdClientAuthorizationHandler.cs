/*
 * Authorization handler that decides from the SaaS tier type once the user's tiers have finished
 * loading.
 */
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.ClientPolicy;

/// <summary>
/// Admits autonomous SaaS clients and SaaS resellers; every other outcome, including an exception
/// or a tier not loaded, fails the requirement.
/// </summary>
public class AutonomousOrRvdClientAuthorizationHandler : AuthorizationHandler<AutonomousOrRvdClientAuthorizationRequirement>
{
    private readonly ITierService _tierService;
    private readonly IUserService _userService;

    public AutonomousOrRvdClientAuthorizationHandler(ITierService tierService, IUserService userService)
    {
        _tierService = tierService;
        _userService = userService;
    }

    protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, AutonomousOrRvdClientAuthorizationRequirement requirement)
    {
        try
        {
            // Awaited first, because the tier and its type are only meaningful after loading
            // completes.
            await _userService.WaitTiersLoadedTask;
            if (_tierService.Tier is null)
            {
                context.Fail();
                return;
            }

            // Either kind is enough; both checks read the same SaaS tier type.
            if (_tierService.SaasTierType.IsAutonomousSaasClient() || _tierService.SaasTierType.IsRvdSaas())
            {
                context.Succeed(requirement);
                return;
            }

            context.Fail();
        }
        catch
        {
            // Any exception, including one from the loading task, is swallowed and turned into a
            // denial.
            context.Fail();
        }
    }
}
