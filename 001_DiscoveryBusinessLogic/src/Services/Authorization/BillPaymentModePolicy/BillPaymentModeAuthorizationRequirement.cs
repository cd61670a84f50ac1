/*
 * Empty marker requirement with no data, decided by BillPaymentModeAuthorizationHandler.
 */
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.BillPaymentModePolicy;

public class BillPaymentModeAuthorizationRequirement : IAuthorizationRequirement
{
}
