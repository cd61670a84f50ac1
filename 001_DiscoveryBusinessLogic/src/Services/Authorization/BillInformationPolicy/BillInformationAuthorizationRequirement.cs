/*
 * Empty marker requirement with no data, decided by BillInformationAuthorizationHandler.
 */
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.BillInformationPolicy;

public class BillInformationAuthorizationRequirement : IAuthorizationRequirement
{
}
