using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.MyfoldersPolicy
{
    /// <summary>
    /// Documentation 'MyfoldersAuthorizationRequirement'
    /// </summary>
    public class MyfoldersAuthorizationRequirement : IAuthorizationRequirement
    {
    }
}
