using System.Diagnostics.CodeAnalysis;
using Discovery.BusinessLogic.Services;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.SaasPolicy
{
    /// <summary>
    /// Documentation 'SaasRvdCheckAuthorizationRequirement'
    /// </summary>
    public class SaasRvdCheckAuthorizationRequirement : IAuthorizationRequirement
    {
    }
}
