using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Attributes;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.PhoneService;
using Discovery.ViewModels.Forms;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// Civility, names and professional phone of the contact shown on the personal information page
/// (the user service's current user). The view model is the form's model.
/// </summary>
public interface IContactInformationsViewModel : IViewModel<UserModel>, IWithFormViewModel
{
    /// <summary>True when the signed-in user may only look (another contact, not an administrator).</summary>
    bool Readonly { get; }

    /// <summary>"M" or "MME".</summary>
    string? Civility { get; set; }

    string? LastName { get; set; }

    string? FirstName { get; set; }

    string? ProfessionalPhoneNumber { get; set; }

    /// <summary>True when a field differs from the saved contact.</summary>
    bool CanSave();

    /// <summary>Goes back to the saved contact and clears the form's messages.</summary>
    Task Reset();
}

public class ContactInformationsViewModel : FormViewModelBase<UserModel>, IContactInformationsViewModel
{
    /// <summary>Resource of the view, which holds the messages and names the fields.</summary>
    public const string ClientResourceQualifiedName = "Discovery.Client.Components.UserInformations.PersonalInformations.ContactInformations";

    private readonly IUserService _userService;
    private readonly ILoginService _loginService;
    private readonly IPhoneService _phoneService;
    private UserModel _saved = new();

    public ContactInformationsViewModel(IUserService userService, ILoginService loginService, IPhoneService phoneService)
    {
        _userService = userService;
        _loginService = loginService;
        _phoneService = phoneService;
        Model = new UserModel();
    }

    public bool Readonly => !UserRights.CanEditContact(_userService, Model.ContactId);

    [LocalizedRequired("FieldCivilityMandatory", ClientResourceQualifiedName)]
    public string? Civility { get => Model.Civility; set => Set(value, (m, v) => m.Civility = v); }

    [LocalizedRequired("FieldLastNameMandatory", ClientResourceQualifiedName)]
    public string? LastName { get => Model.LastName; set => Set(value, (m, v) => m.LastName = v); }

    [LocalizedRequired("FieldFirstNameMandatory", ClientResourceQualifiedName)]
    public string? FirstName { get => Model.FirstName; set => Set(value, (m, v) => m.FirstName = v); }

    [LocalizedRequired("FieldProfessionalPhoneNumberMandatory", ClientResourceQualifiedName)]
    public string? ProfessionalPhoneNumber { get => Model.ProfessionalPhoneNumber; set => Set(value, (m, v) => m.ProfessionalPhoneNumber = v); }

    public bool CanSave() => !Readonly && !SameContact(Model, _saved);

    public Task Reset()
    {
        Model = UserModelCopy.Of(_saved);
        EditContext?.ResetValidation();
        this.RefreshWithParents();
        return Task.CompletedTask;
    }

    /// <summary>The page has selected its contact as the user service's current user; it is read again from the server.</summary>
    protected override async Task InitializeCoreAsync()
    {
        await _userService.WaitTiersLoadedTask;

        var contactId = _userService.CurrentUser?.ContactId ?? _userService.AuthentifiedUser?.ContactId ?? 0;
        var contact = contactId == 0 ? null : await _loginService.GetUserByContactId(contactId);
        if (contact is null || contact.ContactId == 0)
        {
            contact = _userService.CurrentUser ?? _userService.AuthentifiedUser ?? new UserModel();
        }

        _saved = UserModelCopy.Of(contact);
        Model = UserModelCopy.Of(contact);
    }

    /// <summary>
    /// The contact's own changes go through UpdateUser; an administrator changing a colleague goes
    /// through UpdateOtherUser. Once saved, the user service's users are updated.
    /// </summary>
    protected override async Task<bool> SaveCoreAsync()
    {
        if (!CanSave())
        {
            return !Readonly;
        }

        var contact = UserModelCopy.Of(Model);
        bool saved;
        if (_userService.IsAuthentifiedUser(contact.ContactId))
        {
            saved = await _loginService.UpdateUser(contact);
        }
        else
        {
            saved = (await _loginService.UpdateOtherUser(contact, _userService.AuthentifiedUser)).IsSuccess();
        }

        if (!saved)
        {
            return false;
        }

        _saved = UserModelCopy.Of(contact);
        _loginService.UpdateCurrentUserInfo(UserModelCopy.Of(contact));
        EditContext?.MarkAsUnmodified();
        this.RefreshWithParents();
        return true;
    }

    private void Set(string? value, Action<UserModel, string?> apply)
    {
        apply(Model, value);
        this.RefreshWithParents();
    }

    // The phone input hands back E.164 ("+33140000301") where the contact may hold another form.
    private bool SameContact(UserModel a, UserModel b)
        => Same(a.Civility, b.Civility) && Same(a.LastName, b.LastName) && Same(a.FirstName, b.FirstName)
           && _phoneService.IsSame(a.ProfessionalPhoneNumber!, b.ProfessionalPhoneNumber!);

    private static bool Same(string? a, string? b) => (a ?? string.Empty).Trim() == (b ?? string.Empty).Trim();
}
