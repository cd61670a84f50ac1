/*
 * Requirement with no data or logic. A handler registered for this type decides it.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.Dto.Enumerations;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services
{   
    public class LeadsAccessAuthorizationRequirement : IAuthorizationRequirement
    {
        public LeadsAccessAuthorizationRequirement()
        {
        }

    }
}
