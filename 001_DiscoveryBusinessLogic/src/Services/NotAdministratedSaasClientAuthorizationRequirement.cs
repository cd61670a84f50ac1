/*
 * Data-free requirement checked by NotAdministratedSaasClientAuthorizationHandler against the
 * current user and tier.
 */
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services
{
    public class NotAdministratedSaasClientAuthorizationRequirement : IAuthorizationRequirement
    {
        public NotAdministratedSaasClientAuthorizationRequirement()
        {
        }
    }
}
