using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.RvdOrExpert
{
    /// <summary>
    /// Documentation 'RvdAuthorizationRequirement'
    /// </summary>
    public class RvdAuthorizationRequirement : IAuthorizationRequirement
    {
    }
}
