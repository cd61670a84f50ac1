/*
 * Returns true when the user service's TierType passes either the IsRevendeur or the IsExpert
 * check.
 */
using Discovery.BusinessLogic.Services;
using Privivan.Authentification.Dtos;

namespace Discovery.Client.Helpers;

public static class MySoftwareAndServiceHelper
{
    public static bool IsRetailerOrExpert(IUserService userService)
    {
        return userService.TierType.IsRevendeur() || userService.TierType.IsExpert();
    }
}
