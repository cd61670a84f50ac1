/*
 * Marker requirement with no data; the matching handler decides whether it is met.
 */
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services;

public class AutonomousSaasClientAuthorizationRequirement : IAuthorizationRequirement
{
}
