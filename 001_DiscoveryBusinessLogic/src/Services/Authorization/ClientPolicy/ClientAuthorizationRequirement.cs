/*
 * Empty marker requirement with no data, decided by ClientAuthorizationHandler.
 */
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.ClientPolicy;

public class ClientAuthorizationRequirement : IAuthorizationRequirement
{
}
