using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization;

/// <summary>
/// Admits administered and mixed SaaS clients; every other outcome, including an exception or a
/// tier not loaded, fails the requirement.
/// </summary>
public class AdministratedOrMixteSaasClientAuthorizationHandler : AuthorizationHandler<AdministratedOrMixteSaasClientAuthorizationRequirement>
{
    private readonly ITierService _tierService;

    public AdministratedOrMixteSaasClientAuthorizationHandler(ITierService tierService)
    {
        _tierService = tierService;
    }

    protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, AdministratedOrMixteSaasClientAuthorizationRequirement requirement)
    {
        try
        {
            if (_tierService.Tier is null)
            {
                context.Fail();
                return Task.CompletedTask;
            }

            if (_tierService.SaasTierType.IsAdministratedSaasClient() || _tierService.SaasTierType.IsMixedSaasClient())
            {
                context.Succeed(requirement);
                return Task.CompletedTask;
            }

            context.Fail();
            return Task.CompletedTask;
        }
        catch
        {
            context.Fail();
            return Task.CompletedTask;
        }
    }
}
