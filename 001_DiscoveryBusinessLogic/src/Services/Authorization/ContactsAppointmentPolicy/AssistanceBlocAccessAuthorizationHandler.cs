/*
 * Grants the assistance-bloc requirement when the user service's tier type passes IsExpert,
 * IsRevendeur or IsClient, read after tier loading completes. Everything else, including
 * exceptions, fails.
 */
using Privivan.Authentification.Dtos;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.ContactsAppointmentPolicy;

public class AssistanceBlocAccessAuthorizationHandler :
    AuthorizationHandler<AssistanceBlocAccessAuthorizationRequirement>
{
    private readonly IUserService _userService;

    public AssistanceBlocAccessAuthorizationHandler(
        IUserService userService)
    {
        _userService = userService;
    }

    protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context,
        AssistanceBlocAccessAuthorizationRequirement requirement)
    {
        try
        {
            await _userService.WaitTiersLoadedTask;
            // The conditions short-circuit at the first match, so an expert tier never reaches the
            // other two checks. Unlike the billing handlers, this uses IsRevendeur rather than
            // IsRevendeurOrIsIntegrateur.
            if (_userService.TierType.IsExpert()
                || _userService.TierType.IsRevendeur()
                || _userService.TierType.IsClient())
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
