using Privivan.Authentification.Dtos;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization;

public class MixteSaasClientAuthorizationHandler : AuthorizationHandler<MixteSaasClientAuthorizationRequirement>
{
    private readonly ITierService _tierService;

    public MixteSaasClientAuthorizationHandler(ITierService tierService)
    {
        _tierService = tierService;
    }

    protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, MixteSaasClientAuthorizationRequirement requirement)
    {
        try
        {
            // If user isn't a SaaS client (isn't a client or account is deleted) he shouldn't access the "CGUD-IpConnect" page
            if (_tierService.Tier == null)
            {
                context.Fail();
                return Task.CompletedTask;
            }
            
            if (_tierService.SaasTierType.IsAdministratedSaasClient())
            {
                context.Fail();
                return Task.CompletedTask;
            }

            // Mixed SaaS Editors clients belong to SI division, so only they should have the ability to access "CGUD-IpConnect" page
            if (_tierService.SaasTierType.IsMixedSaasClient())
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

public class MixteSaasClientAuthorizationRequirement : IAuthorizationRequirement
{
}
