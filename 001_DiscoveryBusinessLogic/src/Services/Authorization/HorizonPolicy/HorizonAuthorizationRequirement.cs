using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.HorizonPolicy
{
    /// <summary>
    /// Documentation 'HorizonAuthorizationRequirement'
    /// </summary>
    public class HorizonAuthorizationRequirement : IAuthorizationRequirement
    {
    }
}
