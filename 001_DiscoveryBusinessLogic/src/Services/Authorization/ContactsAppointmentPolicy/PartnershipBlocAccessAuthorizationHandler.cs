/*
 * Grants the partnership-bloc requirement only when the user service's tier type passes IsProspect
 * or IsClient, read after tier loading completes. Other types and exceptions fail.
 */
using Privivan.Authentification.Dtos;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.ContactsAppointmentPolicy;

public class PartnershipBlocAccessAuthorizationHandler :
    AuthorizationHandler<PartnershipBlocAccessAuthorizationRequirement>
{
    private readonly IUserService _userService;

    public PartnershipBlocAccessAuthorizationHandler(
        IUserService userService)
    {
        _userService = userService;
    }

    protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context,
        PartnershipBlocAccessAuthorizationRequirement requirement)
    {
        try
        {
            await _userService.WaitTiersLoadedTask;
            // Unlike the assistance and commercial-service blocs, a tier passing only IsExpert or
            // IsRevendeur is refused here.
            if (_userService.TierType.IsProspect() || _userService.TierType.IsClient())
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
