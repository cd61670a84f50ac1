using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.SaasPolicy;

/// <summary>
/// Marker requirement with no data, met by AutonomousOrMixteSaasClientCheckAuthorizationHandler.
/// </summary>
public class AutonomousOrMixteSaasClientCheckAuthorizationRequirement : IAuthorizationRequirement
{
}
