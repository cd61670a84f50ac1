/*
 * Empty marker requirement with no data, decided by BillingAddressAuthorizationHandler.
 */
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.BillingAddressPolicy;

public class BillingAddressAuthorizationRequirement : IAuthorizationRequirement
{
}
