using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.CustomerManagementPolicy
{
    /// <summary>
    /// Documentation 'CustomerManagementAuthorizationRequirement'
    /// </summary>
    public class CustomerManagementAuthorizationRequirement : IAuthorizationRequirement
    {
    }
}
