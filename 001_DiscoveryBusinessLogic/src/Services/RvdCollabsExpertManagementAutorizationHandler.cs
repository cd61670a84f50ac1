/*
 * Grants its requirement to RVD SaaS tiers on a page whose URI contains "clients" and carries a
 * code for which IsClientMixte returns true. The code is cut from a fixed position in the URI. A
 * missing code, a null tier, or any exception fails the requirement.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Discovery.BusinessLogic.Services
{

    public class RvdCollabsExpertManagementAutorizationHandler : AuthorizationHandler<RvdCollabsExpertManagementAutorizationRequirement>
    {
        private readonly NavigationManager _navigationManager;

        private readonly ITierService _tierService;
        private readonly IUserService _userService;

        public RvdCollabsExpertManagementAutorizationHandler(ITierService tierService,
            NavigationManager navigationManager, IUserService userService)
        {
            this._tierService = tierService;
            this._userService = userService;
            this._navigationManager = navigationManager;
        }

        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, RvdCollabsExpertManagementAutorizationRequirement requirement)
        {
            try
            {
                await _userService.WaitTiersLoadedTask;
                var clientlist = _navigationManager.Uri.Contains("clients");
                string pcfCode = string.Empty;
                if (_navigationManager.Uri.Split('/').Length >= 7 && !string.IsNullOrEmpty(_navigationManager.Uri.Split('/')[6]))
                {
                    pcfCode = _navigationManager.Uri.Split('/')[6];
                }

                if (_tierService.Tier == null)
                {
                    context.Fail();
                    return;
                }
                // The && chain short-circuits, so the asynchronous IsClientMixte call only runs
                // after the tier, page and code checks have passed.
                if (_tierService.SaasTierType.IsRvdSaas() && clientlist && !string.IsNullOrEmpty(pcfCode) && await _tierService.IsClientMixte(pcfCode))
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
