using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.SaasCollaboratorListPolicy
{
    /// <summary>
    /// Documentation 'SaasCollaboratorListAuthorizationRequirement'
    /// </summary>
    public class SaasCollaboratorListAuthorizationRequirement : IAuthorizationRequirement
    {
    }
}
