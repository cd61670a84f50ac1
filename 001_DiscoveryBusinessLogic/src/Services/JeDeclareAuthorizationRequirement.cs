/*
 * Data-free requirement handled by JeDeclareAuthorizationHandler from the user's role flags.
 */
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services
{
    public class JeDeclareAuthorizationRequirement : IAuthorizationRequirement
    {
        public JeDeclareAuthorizationRequirement()
        {
        }
    }
}
