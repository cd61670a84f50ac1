/*
 * Grants the personal-information requirement for every caller, synchronously. It performs no
 * wait, no user check and no tier check, so this policy does not restrict access by tier.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.PersonalInformationsPolicy
{
    /// <summary>
    /// Documentation 'PersonalInformationsAuthorizationHandler'
    /// </summary>
    public class PersonalInformationsAuthorizationHandler : AuthorizationHandler<PersonalInformationsAuthorizationRequirement>
    {
        #region Atribute
        private readonly ITierService _tierService;
        private readonly AuthenticationStateProvider _authenticationStateProvider;
        #endregion

        #region Constructor

        /// <summary>
        /// Receives the tier service and the authentication state provider through dependency
        /// injection and stores them in fields.
        /// </summary>
        public PersonalInformationsAuthorizationHandler(ITierService tierService, AuthenticationStateProvider authenticationStateProvider)
        {
            _tierService = tierService;
            _authenticationStateProvider = authenticationStateProvider;
        }
        #endregion      

        #region Methode
        [ExcludeFromCodeCoverage]
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, PersonalInformationsAuthorizationRequirement requirement)
        {
            // Succeeds without inspecting the user or the tier. It returns an already completed
            // task because the method does no asynchronous work and is not declared async.
            context.Succeed(requirement);
            return Task.CompletedTask;
        }
        #endregion

    }
}
