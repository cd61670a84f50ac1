/*
 * Grants the commercial-service-bloc requirement when the user service's tier type passes
 * IsExpert, IsRevendeur, IsProspect or IsClient, read after tier loading completes. Any other type
 * or any exception fails.
 */
using Privivan.Authentification.Dtos;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.ContactsAppointmentPolicy;

public class CommercialServiceBlocAccessAuthorizationHandler :
    AuthorizationHandler<CommercialServiceBlocAccessAuthorizationRequirement>
{
    private readonly IUserService _userService;

    public CommercialServiceBlocAccessAuthorizationHandler(
        IUserService userService)
    {
        _userService = userService;
    }

    protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context,
        CommercialServiceBlocAccessAuthorizationRequirement requirement)
    {
        try
        {
            await _userService.WaitTiersLoadedTask;
            // This set is the assistance-bloc set plus IsProspect, so a tier passing only
            // IsProspect reaches this bloc but not the assistance bloc.
            if (_userService.TierType.IsExpert()
                || _userService.TierType.IsRevendeur()
                || _userService.TierType.IsProspect()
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
