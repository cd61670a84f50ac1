/*
 * Empty marker requirement with no data, decided by AmplifyAuthorizationHandler.
 */
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.AmplifyPolicy;

public class AmplifyAuthorizationRequirement : IAuthorizationRequirement
{
}
