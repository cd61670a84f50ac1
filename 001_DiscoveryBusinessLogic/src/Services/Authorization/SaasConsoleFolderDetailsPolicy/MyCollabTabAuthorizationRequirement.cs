using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.SaasConsoleFolderDetailsPolicy
{
    /// <summary>
    /// Documentation 'MyCollabTabAuthorizationRequirement'
    /// </summary>
    public class MyCollabTabAuthorizationRequirement : IAuthorizationRequirement
    {
    }
}
