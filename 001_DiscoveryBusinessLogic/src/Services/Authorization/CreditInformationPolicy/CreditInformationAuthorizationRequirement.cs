/*
 * Empty marker requirement with no data, decided by CreditInformationAuthorizationHandler.
 */
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.CreditInformationPolicy;

public class CreditInformationAuthorizationRequirement : IAuthorizationRequirement
{
}
