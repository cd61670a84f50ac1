/*
 * Edits one contact's profile. Initialization resolves and loads the contact, keeps a copy as
 * Model, seeds Profile and NewProfile from it and counts the account's administrators. The form
 * binds NewProfile, and CanSave compares it with Profile. An UnsavedChangesGuard built on CanSave
 * and DiscardChangeAsync handles leaving with a pending change. Saving sends a copy carrying the
 * new profile and refuses to demote the last administrator. It then adopts that copy as Model,
 * adjusts the count and raises ProfileSaved.
 */
using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Attributes;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Dto.Enumerations;
using Discovery.Dto.Helpers;
using Discovery.ViewModels.Forms;
using Microsoft.AspNetCore.Components;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The profile (role) of a contact: the saved one (<see cref="Profile"/>) and the one being chosen
/// (<see cref="NewProfile"/>). The view model is the form's model.
/// </summary>
public interface IUserProfileViewModel : IViewModel<UserModel>, IWithFormViewModel
{
    int ContactId { get; set; }

    /// <summary>The saved profile of the contact.</summary>
    string Profile { get; set; }

    /// <summary>The profile chosen in the form, saved by SaveAsync.</summary>
    string? NewProfile { get; set; }

    /// <summary>The profile of the signed-in user.</summary>
    string LoggedUserProfile { get; }

    bool IsSelfUser { get; }

    /// <summary>True when the account has more than one administrator.</summary>
    bool HasSeveralAdmin { get; }

    string UserFullName { get; }

    /// <summary>The profiles a contact can be given.</summary>
    IEnumerable<string> AvailableProfiles { get; }

    IModalOptions? UnsavedModalOptions { get; set; }

    RenderFragment<IModalOptions>? UnsavedModalContent { get; set; }

    /// <summary>Raised once a new profile is saved.</summary>
    event Action? ProfileSaved;

    /// <summary>True when the chosen profile differs from the saved one.</summary>
    bool CanSave();

    Task DiscardChangeAsync();
}

public class UserProfileViewModel : FormViewModelBase<UserModel>, IUserProfileViewModel
{
    public const string ClientResourceQualifiedName = "Discovery.Client.Components.UserInformations.UserProfiles.UserProfile";

    /// <summary>
    /// The profiles offered, in this order, as strings from ProfileHelper, so they compare directly
    /// with Profile.
    /// </summary>
    private static readonly string[] Profiles =
    {
        ProfileHelper.ProfileToString(Dto.Enumerations.Profile.Discovery_Administrator),
        ProfileHelper.ProfileToString(Dto.Enumerations.Profile.Discovery_Accounting),
        ProfileHelper.ProfileToString(Dto.Enumerations.Profile.Discovery_Sales),
        ProfileHelper.ProfileToString(Dto.Enumerations.Profile.Discovery_Technical),
        ProfileHelper.ProfileToString(Dto.Enumerations.Profile.Discovery_TechnicalSales),
    };

    private readonly IUserService _userService;
    private readonly ILoginService _loginService;
    private readonly UnsavedChangesGuard _unsavedChangesGuard;
    private string? _newProfile;
    /// <summary>
    /// Administrators among the account's users, read at initialization and kept in step after each
    /// save.
    /// </summary>
    private int _adminCount;

    public UserProfileViewModel(IUserService userService, ILoginService loginService, INavigationService navigationService, IModalService modalService)
    {
        _userService = userService;
        _loginService = loginService;
        _unsavedChangesGuard = new UnsavedChangesGuard(navigationService, modalService, CanSave, DiscardChangeAsync);
        Model = new UserModel();
    }

    public event Action? ProfileSaved;

    public int ContactId { get; set; }

    /// <summary>
    /// Holds Unknown until initialization reads the contact.
    /// </summary>
    public string Profile { get; set; } = nameof(Dto.Enumerations.Profile.Unknown);

    [LocalizedRequired("FieldProfileMandatory", ClientResourceQualifiedName)]
    public string? NewProfile
    {
        get => _newProfile;
        set
        {
            _newProfile = value;
            // Notifies the view on every choice so that controls depending on CanSave refresh.
            // Initialization writes _newProfile directly and so skips this.
            StateHasChanged();
        }
    }

    public string LoggedUserProfile => _userService.AuthentifiedUser?.Profile ?? nameof(Dto.Enumerations.Profile.Unknown);

    public bool IsSelfUser => _userService.IsAuthentifiedUser(ContactId);

    public bool HasSeveralAdmin => _adminCount > 1;

    public string UserFullName => Model.CompleteName;

    public IEnumerable<string> AvailableProfiles => Profiles;

    public IModalOptions? UnsavedModalOptions
    {
        get => _unsavedChangesGuard.Options;
        set => _unsavedChangesGuard.Options = value;
    }

    public RenderFragment<IModalOptions>? UnsavedModalContent
    {
        get => _unsavedChangesGuard.Content;
        set => _unsavedChangesGuard.Content = value;
    }

    /// <summary>
    /// For example, Profile and NewProfile both equal to the same role give false, and so does an
    /// empty choice.
    /// </summary>
    public bool CanSave() => !string.IsNullOrEmpty(NewProfile) && NewProfile != Profile;

    public Task DiscardChangeAsync()
    {
        // Goes through the setter so the view refreshes with the restored choice.
        NewProfile = Profile;
        EditContext?.ResetValidation();
        return Task.CompletedTask;
    }

    protected override async Task InitializeCoreAsync()
    {
        await _userService.WaitTiersLoadedTask;

        if (ContactId == 0)
        {
            ContactId = _userService.CurrentUser?.ContactId ?? _userService.AuthentifiedUser?.ContactId ?? 0;
        }

        var user = await _loginService.GetUserByContactId(ContactId);
        // A user with ContactId 0 counts as no answer. The fallback is the current user if it is
        // the same contact, else a blank model carrying only the ContactId.
        if (user is null || user.ContactId == 0)
        {
            user = _userService.CurrentUser?.ContactId == ContactId ? _userService.CurrentUser : new UserModel { ContactId = ContactId };
        }

        // A copy, so editing Model never changes the object the user service or login service
        // returned.
        Model = UserModelCopy.Of(user);
        Profile = Model.Profile;
        _newProfile = Profile;

        // Without a PcfCode no users are read, the count stays 0 and HasSeveralAdmin is false.
        var users = string.IsNullOrWhiteSpace(_userService.PcfCode)
            ? Array.Empty<UserModel>()
            : await _loginService.GetUsers(_userService.PcfCode);
        _adminCount = users.Count(u => u.IsAdmin);

        _unsavedChangesGuard.Register();
    }

    /// <summary>
    /// The contact's own profile goes through UpdateUser, a colleague's through UpdateOtherUser. The
    /// only administrator of the account cannot give up that profile.
    /// </summary>
    protected override async Task<bool> SaveCoreAsync()
    {
        // Returns false without calling the service when nothing changed or IsRightProfile rejects
        // the choice.
        if (!CanSave() || !ProfileHelper.IsRightProfile(NewProfile))
        {
            return false;
        }

        // For example, an administrator with a count of 1 choosing a non-admin profile is refused;
        // with a count of 2 it passes.
        if (Model.IsAdmin && !HasSeveralAdmin && !IsAdminProfile(NewProfile!))
        {
            return false;
        }

        // A copy is sent, so Model keeps the old profile if the call fails.
        var user = UserModelCopy.Of(Model);
        user.Profile = NewProfile!;

        // UpdateUser returns a bool, while UpdateOtherUser returns a status checked with IsSuccess
        // and also receives the signed-in user.
        var saved = IsSelfUser
            ? await _loginService.UpdateUser(user)
            : (await _loginService.UpdateOtherUser(user, _userService.AuthentifiedUser)).IsSuccess();
        if (!saved)
        {
            return false;
        }

        // Changes the count only when admin status flips: a promotion adds one, a demotion removes
        // one.
        if (Model.IsAdmin != user.IsAdmin)
        {
            _adminCount += user.IsAdmin ? 1 : -1;
        }

        Model = user;
        Profile = user.Profile;
        // Given yet another copy, so later edits of Model do not reach the login service's stored
        // user.
        _loginService.UpdateCurrentUserInfo(UserModelCopy.Of(user));
        EditContext?.MarkAsUnmodified();
        // Raised last, when Model and Profile already hold the saved value.
        ProfileSaved?.Invoke();
        return true;
    }

    private static bool IsAdminProfile(string profile)
        => new UserModel { AllProfiles = new List<string> { profile } }.IsAdmin;

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _unsavedChangesGuard.Dispose();
        }
        base.Dispose(disposing);
    }
}
