/*
 * Decides the credit-information requirement with the same sequence as the bill-information
 * handler, once tier loading completes. A user in the Client profile role fails, and so does a
 * missing tier. A tier type passing IsExpert, IsClient, IsRevendeurOrIsIntegrateur, IsEducation,
 * IsGrandCompte or IsGrandeDistribution succeeds; any other type, or any exception, fails.
 */
using Discovery.Dto.Enumerations;
using Privivan.Authentification.Dtos;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Discovery.BusinessLogic.Services.Authorization.CreditInformationPolicy;

public class CreditInformationAuthorizationHandler : AuthorizationHandler<CreditInformationAuthorizationRequirement>
{
    private readonly ITierService _tierService;
    private readonly IUserService _userService;
    private readonly IConfiguration _configuration;
    private readonly AuthenticationStateProvider _authenticationStateProvider;

    public CreditInformationAuthorizationHandler(
        ITierService tierService,
        AuthenticationStateProvider authenticationStateProvider,
        IConfiguration configuration, IUserService userService)
    {
        _tierService = tierService;
        _userService = userService;
        _authenticationStateProvider = authenticationStateProvider;
        _configuration = configuration;
    }

    [ExcludeFromCodeCoverage]
    protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context,
        CreditInformationAuthorizationRequirement requirement)
    {
        try
        {
            // Awaited before anything is read, so the role and tier checks follow the user
            // service's tier loading. A faulted task is caught and fails.
            await _userService.WaitTiersLoadedTask;
            // Role names come from enum member names, for example Client. A user holding that role
            // fails even when the tier type would pass, and Fail outweighs other handlers'
            // success.
            if ((await _authenticationStateProvider.GetAuthenticationStateAsync()).User.IsInRole(Profile.Client.ToString()))
            {
                context.Fail();
                return;
            }

            // Checked before TierType so a missing tier fails instead of being classified.
            if (_tierService.Tier == null)
            {
                context.Fail();
                return;
            }

            // All six branches succeed alike, so their order never changes the outcome.
            if (_tierService.TierType.IsExpert())
            {
                context.Succeed(requirement);
                return;
            }

            if (_tierService.TierType.IsClient())
            {
                context.Succeed(requirement);
                return;
            }

            if (_tierService.TierType.IsRevendeurOrIsIntegrateur())
            {
                context.Succeed(requirement);
                return;
            }

            if (_tierService.TierType.IsEducation())
            {
                context.Succeed(requirement);
                return;
            }

            if (_tierService.TierType.IsGrandCompte())
            {
                context.Succeed(requirement);
                return;
            }

            if (_tierService.TierType.IsGrandeDistribution())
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
