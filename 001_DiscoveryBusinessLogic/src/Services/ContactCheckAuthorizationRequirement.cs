/*
 * Data-free marker requirement. A handler registered for this type decides whether it passes.
 */
using Discovery.Dto.Enumerations;
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services
{
    public class ContactCheckAuthorizationRequirement : IAuthorizationRequirement
    {
        public ContactCheckAuthorizationRequirement()
        {
        }
    }
}
