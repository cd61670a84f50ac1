/*
 * Data-free requirement checked by NotAdministratedOrExpiredExpertAuthorizationHandler against the
 * current tier's SaaS type.
 */
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services
{
    public class NotAdministratedOrExpiredExpertAuthorizationRequirement : IAuthorizationRequirement
    {
        public NotAdministratedOrExpiredExpertAuthorizationRequirement()
        {
        }
    }
}
