/*
 * Data-free requirement checked by RvdCollabsExpertManagementAutorizationHandler from the tier
 * type, URI and code.
 */
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services
{
    public class RvdCollabsExpertManagementAutorizationRequirement : IAuthorizationRequirement
    {
        public RvdCollabsExpertManagementAutorizationRequirement()
        {
        }
    }
}
