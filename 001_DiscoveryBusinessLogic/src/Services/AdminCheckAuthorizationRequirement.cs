using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Marker requirement with no data; AdminCheckAuthorizationHandler decides from the user's roles.
/// </summary>
public class AdminCheckAuthorizationRequirement : IAuthorizationRequirement
{
}
