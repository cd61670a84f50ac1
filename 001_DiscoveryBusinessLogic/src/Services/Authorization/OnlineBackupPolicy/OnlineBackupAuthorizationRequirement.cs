using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.OnlineBackupPolicy
{
    /// <summary>
    /// Documentation 'OnlineBackupAuthorizationRequirement'
    /// </summary>
    public class OnlineBackupAuthorizationRequirement : IAuthorizationRequirement
    {
    }
}
