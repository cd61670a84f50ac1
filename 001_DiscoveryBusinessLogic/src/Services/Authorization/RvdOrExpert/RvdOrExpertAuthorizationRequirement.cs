using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.RvdOrExpert
{
    /// <summary>
    /// Documentation 'RvdOrExpertAuthorizationRequirement'
    /// </summary>
    public class RvdOrExpertAuthorizationRequirement : IAuthorizationRequirement
    {
    }
}
