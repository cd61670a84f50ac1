using Discovery.BusinessLogic.Services;

namespace Discovery.ViewModels.ViewModel;

internal static class UserRights
{
    /// <summary>
    /// A contact's information is editable by the contact itself and by an administrator of the
    /// account; 0 stands for the signed-in user.
    /// </summary>
    public static bool CanEditContact(IUserService userService, int contactId)
        => contactId == 0
           || userService.IsAuthentifiedUser(contactId)
           || userService.AuthentifiedUser?.IsAdmin == true;
}
