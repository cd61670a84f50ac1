/*
 * Authorization handler that admits a user by SaaS tier type, but only after the user's tiers have
 * loaded.
 */
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.SaasPolicy;

/// <summary>
/// Admits autonomous and mixed SaaS clients; every other outcome, including an exception or a tier
/// not loaded, fails the requirement.
/// </summary>
public class AutonomousOrMixteSaasClientCheckAuthorizationHandler : AuthorizationHandler<AutonomousOrMixteSaasClientCheckAuthorizationRequirement>
{
    private readonly ITierService _tierService;
    private readonly IUserService _userService;

    public AutonomousOrMixteSaasClientCheckAuthorizationHandler(ITierService tierService, IUserService userService)
    {
        _tierService = tierService;
        _userService = userService;
    }

    protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, AutonomousOrMixteSaasClientCheckAuthorizationRequirement requirement)
    {
        try
        {
            // Without this wait, a request arriving during loading would see a null tier and be
            // denied.
            await _userService.WaitTiersLoadedTask;
            if (_tierService.Tier is null)
            {
                context.Fail();
                return;
            }

            // The check uses the SaaS tier type, so a tier that is present but of another type
            // falls through to Fail.
            if (_tierService.SaasTierType.IsAutonomousSaasClient() || _tierService.SaasTierType.IsMixedSaasClient())
            {
                context.Succeed(requirement);
                return;
            }

            context.Fail();
        }
        catch
        {
            // An explicit Fail here means no other handler can make the requirement pass after an
            // error.
            context.Fail();
        }
    }
}
