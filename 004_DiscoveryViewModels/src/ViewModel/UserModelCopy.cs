/*
 * Copies a UserModel property by property into a new instance, so the profile view model can edit
 * and send a copy while keeping the loaded user for comparison. AllProfiles gets its own list,
 * empty when the source has none, so changing the copy's profiles leaves the original untouched.
 */
using Discovery.BusinessLogic.Models;

namespace Discovery.ViewModels.ViewModel;

internal static class UserModelCopy
{
    /// <summary>A separate copy, so that edits can be compared with (and undone to) the original.</summary>
    public static UserModel Of(UserModel user) => new()
    {
        Id = user.Id,
        PcfCode = user.PcfCode,
        ContactId = user.ContactId,
        Civility = user.Civility,
        FirstName = user.FirstName,
        LastName = user.LastName,
        Email = user.Email,
        ProfessionalPhoneNumber = user.ProfessionalPhoneNumber,
        CellPhoneNumber = user.CellPhoneNumber,
        AllProfiles = user.AllProfiles is null ? new List<string>() : new List<string>(user.AllProfiles),
        NewProfile = user.NewProfile,
        Status = user.Status,
        IsPrimaryContact = user.IsPrimaryContact,
        Selected = user.Selected,
        UserType = user.UserType,
        BackupSubscriptionCount = user.BackupSubscriptionCount,
    };
}
