using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.FolderExpertListPolicy
{
    /// <summary>
    /// Documentation 'FolderExpertListAuthorizationRequirement'
    /// </summary>
    public class FolderExpertListAuthorizationRequirement : IAuthorizationRequirement
    {
    }
}
