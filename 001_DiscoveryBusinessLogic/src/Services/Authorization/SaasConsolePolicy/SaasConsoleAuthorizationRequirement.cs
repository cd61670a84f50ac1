using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.SaasConsolePolicy
{
    /// <summary>
    /// Documentation 'SaasConsoleAuthorizationRequirement'
    /// </summary>
    public class SaasConsoleAuthorizationRequirement : IAuthorizationRequirement
    {
    }
}
