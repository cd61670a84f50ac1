/*
 * Grants the Amplify requirement only when the user service reports a client tier type, after its
 * tiers have loaded. Any other tier type returns without calling Succeed or Fail, so this handler
 * leaves the requirement neither met nor failed.
 */
using Privivan.Authentification.Dtos;
using Microsoft.AspNetCore.Authorization;
using System.Diagnostics.CodeAnalysis;

namespace Discovery.BusinessLogic.Services.Authorization.AmplifyPolicy;

public class AmplifyAuthorizationHandler : AuthorizationHandler<AmplifyAuthorizationRequirement>
{
    private readonly IUserService _userService;

    public AmplifyAuthorizationHandler(
        IUserService userService)
    {
        _userService = userService;
    }

    [ExcludeFromCodeCoverage]
    protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context,
        AmplifyAuthorizationRequirement requirement)
    {
        try
        {
            // An exception from the loading task or from the tier check lands in the catch, which
            // fails the whole evaluation.
            await _userService.WaitTiersLoadedTask;
            if (_userService.TierType.IsClient())
            {
                context.Succeed(requirement);
                return;
            }
        }
        catch
        {
            context.Fail();
        }
    }
}
