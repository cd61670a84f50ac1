using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.HubbixPolicy
{
    /// <summary>
    /// Documentation 'HubbixAuthorizationHandler'
    /// </summary>
    public class HubbixAuthorizationHandler : AuthorizationHandler<HubbixAuthorizationRequirement>
    {
        #region Atribute
        private readonly IUserService _userService;
        #endregion

        #region Constructor

        public HubbixAuthorizationHandler(IUserService userService)
        {
            _userService = userService;
        }
        #endregion

        #region Methode
        [ExcludeFromCodeCoverage]
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, HubbixAuthorizationRequirement requirement)
        {
            try
            {
                // Checking for a user first means the access flag is only read when someone is
                // signed in.
                if (_userService.CurrentUser is null)
                {
                    context.Fail();
                    return Task.CompletedTask;
                }

                if (!_userService.HasHubbixAccess)
                {
                    context.Fail();
                    return Task.CompletedTask;
                }

                context.Succeed(requirement);
                return Task.CompletedTask;
            }
            catch
            {
                context.Fail();
                return Task.CompletedTask;
            }
        }
        #endregion

    }
}
