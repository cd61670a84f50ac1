using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization;

/// <summary>
/// Marker requirement with no data, met by AdministratedOrMixteSaasClientAuthorizationHandler.
/// </summary>
public class AdministratedOrMixteSaasClientAuthorizationRequirement : IAuthorizationRequirement
{
}
