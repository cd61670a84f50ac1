/*
 * Data-free requirement checked by RvdCollabClientManagementAuthorizationHandler from the tier
 * type and page address.
 */
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services
{
    public class RvdCollabClientManagementAuthorizationRequirement : IAuthorizationRequirement
    {
        public RvdCollabClientManagementAuthorizationRequirement()
        {
        }
    }
}
