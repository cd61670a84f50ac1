/*
 * Empty marker requirement with no data, decided by
 * CommercialServiceBlocAccessAuthorizationHandler.
 */
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.ContactsAppointmentPolicy;

public class CommercialServiceBlocAccessAuthorizationRequirement : IAuthorizationRequirement
{
}
