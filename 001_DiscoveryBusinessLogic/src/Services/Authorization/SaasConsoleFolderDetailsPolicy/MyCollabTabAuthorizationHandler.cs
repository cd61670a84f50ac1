/*
 * Controls the collaborator tab from two inputs: the tier service's SaasTierType and the current
 * browser URI from the navigation manager, both read after tier loading. An Rvd SaaS tier viewing
 * a URI that contains "clients" is refused. Every other loaded tier succeeds, while a missing tier
 * or any exception fails.
 */
using Microsoft.AspNetCore.Authorization;
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace Discovery.BusinessLogic.Services.Authorization.SaasConsoleFolderDetailsPolicy
{
    /// <summary>
    /// Documentation 'MyCollabTabAuthorizationHandler'
    /// </summary>
    public class MyCollabTabAuthorizationHandler : AuthorizationHandler<MyCollabTabAuthorizationRequirement>
    {
        #region Atribute
        /// <summary>
        /// Gives the current absolute URI, which is tested for the "clients" text.
        /// </summary>
        private readonly NavigationManager _navigationManager;
        private readonly ITierService _tierService;
        private readonly IUserService _userService;
        #endregion

        #region Constructor

        public MyCollabTabAuthorizationHandler(ITierService tierService, NavigationManager navigationManager, IUserService userService)
        {
            _tierService = tierService;
            _userService = userService;
            _navigationManager = navigationManager;
        }
        #endregion

        #region Methode
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, MyCollabTabAuthorizationRequirement requirement)
        {
            try
            {
                await _userService.WaitTiersLoadedTask;
                // A plain ordinal, case-sensitive substring test on the whole URI. A path such as
                // /clients/42 sets it true, and so does "clients" appearing anywhere else,
                // including in the query string. "Clients" with a capital C does not.
                var rvdInsideClientFolder = _navigationManager.Uri.Contains("clients");

                // A missing tier is refused whatever the URI contains.
                if (_tierService.Tier is null)
                {
                    context.Fail();
                    return;
                }

                // Both conditions must hold to deny. For example, an Rvd SaaS tier on a URI
                // without "clients" succeeds, and an expert SaaS tier on a clients URI also
                // succeeds.
                if (_tierService.SaasTierType.IsRvdSaas() && rvdInsideClientFolder)
                {
                    context.Fail();
                    return;
                }

                // Every loaded tier that is not refused above succeeds, whatever its SaaS type.
                context.Succeed(requirement);


            }
            catch (Exception)
            {
                // Any exception, including one from reading the URI, becomes a denial.
                context.Fail();
            }

        }
        #endregion

    }
}
