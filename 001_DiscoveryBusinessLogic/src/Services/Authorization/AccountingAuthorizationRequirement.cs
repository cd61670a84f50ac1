using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization;

/// <summary>
/// Marker requirement with no data, met by AccountingAuthorizationHandler.
/// </summary>
public class AccountingAuthorizationRequirement : IAuthorizationRequirement
{
}
