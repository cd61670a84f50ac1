using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.SaasPolicy
{
    /// <summary>
    /// Documentation 'SaasExpertCheckAuthorizationRequirement'
    /// </summary>
    public class SaasExpertCheckAuthorizationRequirement : IAuthorizationRequirement
    {
    }
}
