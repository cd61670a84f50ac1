using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.HubbixPolicy
{
    /// <summary>
    /// Documentation 'HubbixAuthorizationRequirement'
    /// </summary>
    public class HubbixAuthorizationRequirement : IAuthorizationRequirement
    {
    }
}
