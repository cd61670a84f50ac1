using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.TechnicalSupport
{
    public class ActivationAuthorizationHandler : AuthorizationHandler<ActivationAuthorizationRequirement>
    {
        private readonly ITierService _tierService;
        private readonly AuthenticationStateProvider _authenticationStateProvider;

        public ActivationAuthorizationHandler(ITierService tierService, AuthenticationStateProvider authenticationStateProvider)
        {
            _tierService = tierService;
            _authenticationStateProvider = authenticationStateProvider;
        }

        [ExcludeFromCodeCoverage]
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, ActivationAuthorizationRequirement requirement)
        {
            try
            {
                var authstate = await _authenticationStateProvider.GetAuthenticationStateAsync();
                var loggedInUser = authstate.User;

                if (_tierService.TierType.IsRevendeur())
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

    public class ActivationAuthorizationRequirement : IAuthorizationRequirement
    {
    }
}
