/*
 * Grants the client requirement only when the user service reports a client tier type once its
 * tiers have loaded; any other type fails.
 */
using Privivan.Authentification.Dtos;
using Microsoft.AspNetCore.Authorization;
using System.Diagnostics.CodeAnalysis;

namespace Discovery.BusinessLogic.Services.Authorization.ClientPolicy;

public class ClientAuthorizationHandler : AuthorizationHandler<ClientAuthorizationRequirement>
{
    private readonly IUserService _userService;

    public ClientAuthorizationHandler(
        IUserService userService)
    {
        _userService = userService;
    }

    [ExcludeFromCodeCoverage]
    protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context,
        ClientAuthorizationRequirement requirement)
    {
        try
        {
            // A faulted loading task or a throwing TierType lands in the catch and fails, so an
            // error never grants the requirement.
            await _userService.WaitTiersLoadedTask;
            if (_userService.TierType.IsClient())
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
