using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.ClientPolicy;

/// <summary>
/// Marker requirement with no data, met by AutonomousOrRvdClientAuthorizationHandler.
/// </summary>
public class AutonomousOrRvdClientAuthorizationRequirement : IAuthorizationRequirement
{
}
