/*
 * Admits users whose loaded tier type passes IsExpert or IsRevendeur to the technical support
 * requirement. Any other tier type fails, and so does any exception thrown while waiting for tiers
 * or evaluating the checks.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.TechnicalSupport
{
    public class TechnicalSupportAuthorizationHandler : AuthorizationHandler<TechnicalSupportAuthorizationRequirement>
    {
        private readonly IUserService _userService;

        public TechnicalSupportAuthorizationHandler(IUserService userService)
        {
            _userService = userService;
        }

        [ExcludeFromCodeCoverage]
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, TechnicalSupportAuthorizationRequirement requirement)
        {
            try
            {
                // The account kind is read once the user is loaded (a direct visit decides before that).
                await _userService.WaitTiersLoadedTask;
                // Either predicate is enough. IsExpert and IsRevendeur are called here without
                // arguments, unlike in the trial-versions handler.
                if (_userService.TierType.IsExpert() || _userService.TierType.IsRevendeur())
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

    /// <summary>
    /// Empty marker requirement bound to this handler.
    /// </summary>
    public class TechnicalSupportAuthorizationRequirement : IAuthorizationRequirement
    {
    }
}
