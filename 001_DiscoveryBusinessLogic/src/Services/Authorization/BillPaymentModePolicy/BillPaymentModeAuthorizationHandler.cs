/*
 * Decides the bill-payment-mode requirement in two stages once tier loading completes. First, the
 * signed-in user must hold the Commercial or Comptable profile role. Second, the tier service must
 * hold a tier whose type passes IsExpert, IsClient, IsRevendeurOrIsIntegrateur, IsEducation,
 * IsGrandCompte or IsGrandeDistribution. Failing either stage, or any exception, fails the
 * requirement.
 */
using Discovery.Dto.Enumerations;
using Privivan.Authentification.Dtos;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using System.Diagnostics.CodeAnalysis;
using System.Security.Claims;

namespace Discovery.BusinessLogic.Services.Authorization.BillPaymentModePolicy;

public class BillPaymentModeAuthorizationHandler : AuthorizationHandler<BillPaymentModeAuthorizationRequirement>
{
    private readonly ITierService _tierService;
    private readonly IUserService _userService;
    private readonly AuthenticationStateProvider _authenticationStateProvider;

    public BillPaymentModeAuthorizationHandler(
        ITierService tierService, AuthenticationStateProvider authenticationStateProvider, IUserService userService)
    {
        _tierService = tierService;
        _userService = userService;
        _authenticationStateProvider = authenticationStateProvider;
    }

    [ExcludeFromCodeCoverage]
    protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context,
        BillPaymentModeAuthorizationRequirement requirement)
    {
        try
        {
            // Awaited before roles or the tier are read, so both checks see the state after the
            // user service's tier loading. A faulted task lands in the catch.
            await _userService.WaitTiersLoadedTask;
            var authState = await _authenticationStateProvider.GetAuthenticationStateAsync();
            // Either role is enough: a user with only Comptable passes. A user with neither, such
            // as one holding only Client, fails, and the tier is never inspected.
            if (!authState.User.IsInRole(Profile.Commercial.ToString()) &&
                !authState.User.IsInRole(Profile.Comptable.ToString()))
            {
                context.Fail();
                return;
            }

            // A null tier fails before TierType is read.
            if (_tierService.Tier == null)
            {
                context.Fail();
                return;
            }

            // Each of the six branches succeeds alike, so their order never alters the result.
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
