using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.PersonalInformationsPolicy
{
    /// <summary>
    /// Documentation 'PersonalInformationsAuthorizationRequirement'
    /// </summary>
    public class PersonalInformationsAuthorizationRequirement : IAuthorizationRequirement
    {
    }
}
