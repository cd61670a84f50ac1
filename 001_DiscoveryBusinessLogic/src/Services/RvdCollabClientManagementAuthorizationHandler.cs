using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Discovery.BusinessLogic.Services
{    
    public class RvdCollabClientManagementAuthorizationHandler : AuthorizationHandler<RvdCollabClientManagementAuthorizationRequirement>
    {
        private readonly NavigationManager _navigationManager;

        private readonly ITierService _tierService;

        public RvdCollabClientManagementAuthorizationHandler(ITierService tierService,
            NavigationManager navigationManager)
        {
            this._tierService = tierService;
            this._navigationManager = navigationManager;
        }

        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, RvdCollabClientManagementAuthorizationRequirement requirement)
        {
            try
            {
                // Substring match on the whole URI, so "clients" anywhere, including the query
                // string, counts.
                var clientlist = _navigationManager.Uri.Contains("clients");
                if (_tierService.Tier == null)
                {
                    context.Fail();
                    return Task.CompletedTask;
                }
                // Both an Rvd tier and a clients URL are needed; either alone fails.
                if (_tierService.SaasTierType.IsRvdSaas() && clientlist)
                {
                    context.Succeed(requirement);
                    return Task.CompletedTask;
                }
                context.Fail();
                return Task.CompletedTask;
            }
            catch
            {
                context.Fail();
                return Task.CompletedTask;
            }
        }

    }
}
