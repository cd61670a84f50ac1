/*
 * Decides the mixed SaaS client requirement once the user service has loaded tiers, reading the
 * tier service. A missing tier or an administrated SaaS client is refused, a mixed SaaS client is
 * admitted, and anything else is refused.
 */
using Privivan.Authentification.Dtos;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization;

public class MixteSaasClientAuthorizationHandler : AuthorizationHandler<MixteSaasClientAuthorizationRequirement>
{
    private readonly ITierService _tierService;
    private readonly IUserService _userService;

    public MixteSaasClientAuthorizationHandler(ITierService tierService, IUserService userService)
    {
        _tierService = tierService;
        _userService = userService;
    }

    protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, MixteSaasClientAuthorizationRequirement requirement)
    {
        try
        {
            await _userService.WaitTiersLoadedTask;
            // If user isn't a SaaS client (isn't a client or account is deleted) he shouldn't access the "CGUD-IpConnect" page
            if (_tierService.Tier == null)
            {
                context.Fail();
                return;
            }
            
            // This refusal runs before the mixed check. A SaasTierType for which both
            // IsAdministratedSaasClient and IsMixedSaasClient hold is therefore still denied.
            if (_tierService.SaasTierType.IsAdministratedSaasClient())
            {
                context.Fail();
                return;
            }

            // Mixed SaaS Editors clients belong to SI division, so only they should have the ability to access "CGUD-IpConnect" page
            if (_tierService.SaasTierType.IsMixedSaasClient())
            {
                context.Succeed(requirement);
                return;
            }

            // Reached by any SaaS tier type that is neither administrated nor mixed.
            context.Fail();
        }
        catch
        {
            context.Fail();
        }
    }
}

/// <summary>
/// Empty marker requirement bound to this handler.
/// </summary>
public class MixteSaasClientAuthorizationRequirement : IAuthorizationRequirement
{
}
