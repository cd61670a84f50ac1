using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.FormationPolicy
{
    /// <summary>
    /// Documentation 'FormationAuthorazitionRequirement'
    /// </summary>
    public class FormationAuthorazitionRequirement : IAuthorizationRequirement
    {
    }
}
