/*
 * Admits users whose loaded tier type passes IsClient or IsGrandCompte, after the user service
 * finishes loading tiers. Every other tier type, and any exception from the wait or the checks,
 * fails the requirement.
 */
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
    protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, ClientDigitalTrainingAuthorizationRequirement requirement)
    {
        try
        {
            // Waiting here first keeps TierType from being read before the tiers are loaded.
            await _userService.WaitTiersLoadedTask;
            if (_userService.TierType.IsClient() || _userService.TierType.IsGrandCompte())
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

/// <summary>
/// Marker requirement with no data; a policy names it so that the handler above runs.
/// </summary>
public class ClientDigitalTrainingAuthorizationRequirement : IAuthorizationRequirement
{
}
