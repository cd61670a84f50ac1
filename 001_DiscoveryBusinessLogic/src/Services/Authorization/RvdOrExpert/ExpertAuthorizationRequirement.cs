using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.RvdOrExpert
{
    /// <summary>
    /// Documentation 'ExpertAuthorizationRequirement'
    /// </summary>
    public class ExpertAuthorizationRequirement : IAuthorizationRequirement
    {
    }
}
