/*
 * Authorization handler that waits for the user's tiers to load and then decides from the tier
 * service's SaaS tier type.
 */
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization;

/// <summary>
/// Admits administered and mixed SaaS clients; every other outcome, including an exception or a
/// tier not loaded, fails the requirement.
/// </summary>
public class AdministratedOrMixteSaasClientAuthorizationHandler : AuthorizationHandler<AdministratedOrMixteSaasClientAuthorizationRequirement>
{
    private readonly ITierService _tierService;
    private readonly IUserService _userService;

    public AdministratedOrMixteSaasClientAuthorizationHandler(ITierService tierService, IUserService userService)
    {
        _tierService = tierService;
        _userService = userService;
    }

    protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, AdministratedOrMixteSaasClientAuthorizationRequirement requirement)
    {
        try
        {
            // Must run before the tier is read; checking earlier would find no tier and fail a
            // user whose tiers are still loading.
            await _userService.WaitTiersLoadedTask;
            if (_tierService.Tier is null)
            {
                context.Fail();
                return;
            }

            if (_tierService.SaasTierType.IsAdministratedSaasClient() || _tierService.SaasTierType.IsMixedSaasClient())
            {
                context.Succeed(requirement);
                return;
            }

            // An explicit Fail makes authorization fail even if another handler for this
            // requirement succeeds.
            context.Fail();
        }
        catch
        {
            context.Fail();
        }
    }
}
