/*
 * Admits the trial-versions requirement, after tiers are loaded, for a tier type passing any of
 * IsClient, IsProspect, IsEducation, IsGrandCompte, IsGrandeDistribution,
 * IsRevendeurOrIsIntegrateur(true) or IsExpert(true). Every other tier type fails.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization;

public class TrialVersionsAuthorizationHandler : AuthorizationHandler<TrialVersionsAuthorizationRequirement>
{

    private readonly IUserService _userService;

    public TrialVersionsAuthorizationHandler(IUserService userService)
    {
        _userService = userService;
    }

    [ExcludeFromCodeCoverage]
    protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, TrialVersionsAuthorizationRequirement requirement)
    {
        // This method has no try/catch, so an exception from this wait or from the checks
        // propagates to the caller instead of failing the requirement.
        await _userService.WaitTiersLoadedTask;

        if (_userService.TierType.IsClient() || 
            _userService.TierType.IsProspect() || 
            _userService.TierType.IsEducation() || 
            _userService.TierType.IsGrandCompte() ||
            _userService.TierType.IsGrandeDistribution() || 
            _userService.TierType.IsRevendeurOrIsIntegrateur(true) ||
            _userService.TierType.IsExpert(true))
        {
            context.Succeed(requirement);
            return;
        }

        context.Fail();
    }
}

public class TrialVersionsAuthorizationRequirement : IAuthorizationRequirement
{
}
