/*
 * Grants the customer-management requirement only when the user service's TierType is expert or
 * revendeur, read after the tier-loading task completes. Any other type, or any exception raised
 * while waiting or testing, fails the requirement.
 */
using Privivan.Authentification.Dtos;
using Microsoft.AspNetCore.Authorization;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace Discovery.BusinessLogic.Services.Authorization.CustomerManagementPolicy
{
    /// <summary>
    /// Documentation 'CustomerManagementAuthorizationHandler'
    /// </summary>
    public class CustomerManagementAuthorizationHandler: AuthorizationHandler<CustomerManagementAuthorizationRequirement>
    {
        #region Atribute
        /// <summary>
        /// Supplies both the tier-loading task that is awaited and the TierType that is tested.
        /// </summary>
        private readonly IUserService _userService;
        #endregion

        #region Constructor

        public CustomerManagementAuthorizationHandler(IUserService userService)
        {
            _userService = userService;
        }
        #endregion

        #region Methode
        [ExcludeFromCodeCoverage]
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, CustomerManagementAuthorizationRequirement requirement)
        {
            try
            {
                // The account kind is read once the user is loaded (a direct visit decides before that).
                await _userService.WaitTiersLoadedTask;
                // Either test is enough. The return right after Succeed matters: in ASP.NET Core
                // authorization, a later Fail on the same context makes the whole evaluation fail
                // even after a success.
                if (_userService.TierType.IsExpert() || _userService.TierType.IsRevendeur())
                {
                    context.Succeed(requirement);
                    return;
                }

                context.Fail();
            }
            catch (Exception)
            {
                // An error while loading or testing becomes a denial instead of leaving the
                // requirement undecided.
                context.Fail();
            }
        }
        #endregion



    }
}
