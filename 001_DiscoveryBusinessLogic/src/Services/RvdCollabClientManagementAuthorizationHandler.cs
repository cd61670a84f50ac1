/*
 * Grants its requirement only to RVD SaaS tiers while the current page address contains "clients".
 * The address comes from NavigationManager and the tier from ITierService, both read after the
 * user's tiers have loaded. A null tier, any other case, or an exception fails the requirement.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Discovery.BusinessLogic.Services
{    
    public class RvdCollabClientManagementAuthorizationHandler : AuthorizationHandler<RvdCollabClientManagementAuthorizationRequirement>
    {
        private readonly NavigationManager _navigationManager;

        private readonly ITierService _tierService;
        private readonly IUserService _userService;

        public RvdCollabClientManagementAuthorizationHandler(ITierService tierService,
            NavigationManager navigationManager, IUserService userService)
        {
            this._tierService = tierService;
            this._userService = userService;
            this._navigationManager = navigationManager;
        }

        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, RvdCollabClientManagementAuthorizationRequirement requirement)
        {
            try
            {
                await _userService.WaitTiersLoadedTask;
                // Contains is a plain substring test on the whole URI, query string included. Any
                // address with "clients" anywhere counts, for example a path segment named
                // "myclients".
                var clientlist = _navigationManager.Uri.Contains("clients");
                if (_tierService.Tier == null)
                {
                    context.Fail();
                    return;
                }
                if (_tierService.SaasTierType.IsRvdSaas() && clientlist)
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
}
