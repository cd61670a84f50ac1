/*
 * Data-free requirement met by IsAccountingAuthorizationHandler when the user holds the Accounting
 * role.
 */
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services
{
    public class IsAccountingAuthorizationRequirement : IAuthorizationRequirement
    {
        public IsAccountingAuthorizationRequirement()
        {
        }
    }
}
