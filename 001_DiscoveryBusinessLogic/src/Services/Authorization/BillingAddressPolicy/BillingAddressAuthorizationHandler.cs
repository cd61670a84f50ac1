/*
 * Decides the billing-address requirement from the tier service's current tier alone, once the
 * user service's tier loading completes. Unlike the bill-information and payment-mode handlers, no
 * role affects the outcome. A missing tier fails, and a tier type passing IsExpert, IsClient,
 * IsRevendeurOrIsIntegrateur, IsEducation, IsGrandCompte or IsGrandeDistribution succeeds. Any
 * other type fails.
 */
using Privivan.Authentification.Dtos;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using System.Diagnostics.CodeAnalysis;

namespace Discovery.BusinessLogic.Services.Authorization.BillingAddressPolicy;

public class BillingAddressAuthorizationHandler : AuthorizationHandler<BillingAddressAuthorizationRequirement>
{
    private readonly ITierService _tierService;
    private readonly IUserService _userService;
    private readonly AuthenticationStateProvider _authenticationStateProvider;

    public BillingAddressAuthorizationHandler(
        ITierService tierService, AuthenticationStateProvider authenticationStateProvider, IUserService userService)
    {
        _tierService = tierService;
        _userService = userService;
        _authenticationStateProvider = authenticationStateProvider;
    }

    [ExcludeFromCodeCoverage]
    protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context,
        BillingAddressAuthorizationRequirement requirement)
    {
        try
        {
            // Awaited first so the tier is inspected only after loading. A faulted task, or an
            // error while getting the authentication state, is caught and fails the requirement.
            await _userService.WaitTiersLoadedTask;
            var authState = await _authenticationStateProvider.GetAuthenticationStateAsync();

            // Guarding against null first means TierType is never classified for a missing tier.
            if (_tierService.Tier == null)
            {
                context.Fail();
                return;
            }

            // The six branches all succeed alike, so reordering them leaves the result unchanged.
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
