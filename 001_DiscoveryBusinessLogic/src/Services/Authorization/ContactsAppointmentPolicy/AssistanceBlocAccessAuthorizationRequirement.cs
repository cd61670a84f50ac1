/*
 * Empty marker requirement with no data, decided by AssistanceBlocAccessAuthorizationHandler.
 */
using Microsoft.AspNetCore.Authorization;

namespace Discovery.BusinessLogic.Services.Authorization.ContactsAppointmentPolicy;

public class AssistanceBlocAccessAuthorizationRequirement : IAuthorizationRequirement
{
}
