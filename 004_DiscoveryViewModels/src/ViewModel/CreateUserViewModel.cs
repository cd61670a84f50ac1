/*
 * Backs the two-step add-user form. Most properties read and write a UserModel held as Model. The
 * legal-terms flag and the profile live in fields instead, and the profile is also copied to
 * Model.NewProfile. ValidateIdentity checks only the five identity fields, so the view can move on
 * to the profile step. Saving re-checks those fields and the profile through their attributes,
 * builds a fresh UserModel and hands it to the login service. The outcome reaches the view only
 * through the UserCreated or EmailAlreadyInUse events, so handlers must be subscribed before
 * saving.
 */
using System.ComponentModel.DataAnnotations;
using Discovery.BusinessLogic.Attributes;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.ViewModels.Forms;
using Microsoft.AspNetCore.Components.Forms;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The add-user form, in two steps: identity (civility, names, e-mail, legal terms), then profile.
/// The view model is the model of both forms.
/// </summary>
public interface ICreateUserViewModel : IViewModel<UserModel>, IWithFormViewModel
{
    string? Civility { get; set; }

    string? LastName { get; set; }

    string? FirstName { get; set; }

    string? Email { get; set; }

    bool AcceptLegalTerms { get; set; }

    string? Profile { get; set; }

    /// <summary>Raised with the created user.</summary>
    event Func<UserModel, Task>? UserCreated;

    /// <summary>Raised with (e-mail, first name, last name) when the e-mail already has a login.</summary>
    event Func<(string, string, string), Task>? EmailAlreadyInUse;

    /// <summary>Validates the identity step only (its fields, and the e-mail not in use).</summary>
    Task<bool> ValidateIdentity();

    /// <summary>True when something was typed or chosen.</summary>
    bool CanSave();

    /// <summary>Empties the form.</summary>
    void Reset();
}

public class CreateUserViewModel : FormViewModelBase<UserModel>, ICreateUserViewModel
{
    public const string ClientResourceQualifiedName = "Discovery.Client.Components.Users.CreateUser";

    /// <summary>
    /// These strings must match property names exactly. IsValidField looks each one up by
    /// reflection, so a wrong name throws there. EditContext.Field keys on them too, and an unknown
    /// name there finds no messages, so that field would silently count as valid.
    /// </summary>
    private static readonly string[] IdentityFields =
    {
        nameof(Civility), nameof(LastName), nameof(FirstName), nameof(Email), nameof(AcceptLegalTerms)
    };

    private readonly IUserService _userService;
    private readonly ILoginService _loginService;
    private bool _acceptLegalTerms;
    private string? _profile;

    public CreateUserViewModel(IUserService userService, ILoginService loginService)
    {
        _userService = userService;
        _loginService = loginService;
        Model = new UserModel();
    }

    public event Func<UserModel, Task>? UserCreated;

    public event Func<(string, string, string), Task>? EmailAlreadyInUse;

    public string? Civility { get => Model.Civility; set => Model.Civility = value; }

    [LocalizedRequired("FieldLastNameMandatory", ClientResourceQualifiedName)]
    public string? LastName { get => Model.LastName; set => Model.LastName = value; }

    [LocalizedRequired("FieldFirstNameMandatory", ClientResourceQualifiedName)]
    public string? FirstName { get => Model.FirstName; set => Model.FirstName = value; }

    [LocalizedRequired("FieldEmailMandatory", ClientResourceQualifiedName)]
    [LocalizedEmail("FieldEmailInvalid", ClientResourceQualifiedName)]
    public string? Email { get => Model.Email; set => Model.Email = value?.Trim(); }

    [LocalizedRequired("FieldAcceptLegalTermsMandatory", ClientResourceQualifiedName)]
    public bool AcceptLegalTerms { get => _acceptLegalTerms; set => _acceptLegalTerms = value; }

    [LocalizedRequired("FieldProfileMandatory", ClientResourceQualifiedName)]
    public string? Profile
    {
        get => _profile;
        set
        {
            _profile = value;
            // Model.NewProfile always holds the same value as _profile, because both are written
            // here together.
            Model.NewProfile = value;
        }
    }

    /// <summary>
    /// True as soon as one text field holds non-whitespace or the terms box is ticked. For example,
    /// a Civility of " " alone with nothing else gives false.
    /// </summary>
    public bool CanSave()
        => !string.IsNullOrWhiteSpace(Civility) || !string.IsNullOrWhiteSpace(LastName) || !string.IsNullOrWhiteSpace(FirstName)
           || !string.IsNullOrWhiteSpace(Email) || AcceptLegalTerms || !string.IsNullOrWhiteSpace(Profile);

    public void Reset()
    {
        // A new UserModel empties every Model-backed property at once. The two field-backed values
        // are cleared separately below, because they do not live in Model.
        Model = new UserModel();
        _acceptLegalTerms = false;
        _profile = null;
        EditContext?.MarkAsUnmodified();
        StateHasChanged();
    }

    public async Task<bool> ValidateIdentity()
    {
        // With no edit context (form not rendered), the attributes are run directly and no
        // messages are shown.
        if (EditContext is null)
        {
            return IdentityFields.All(IsValidField);
        }

        // Runs form validation, then reads messages for the identity fields only. An empty profile
        // at this step therefore does not block moving on.
        await EditContext.ValidateAsync();
        StateHasChanged();
        return IdentityFields.All(field => !EditContext.GetValidationMessages(EditContext.Field(field)).Any());
    }

    /// <summary>
    /// Creates the login. An e-mail that already has a login gives back an empty user: the form then
    /// reports it through <see cref="EmailAlreadyInUse"/>.
    /// </summary>
    protected override async Task<bool> SaveCoreAsync()
    {
        // Re-checks through the attributes rather than the edit context, so a save still checks
        // every field even if the form never validated. Any invalid field returns false before the
        // service is called.
        if (!IdentityFields.All(IsValidField) || !IsValidField(nameof(Profile)))
        {
            return false;
        }

        // A new model rather than Model: names are trimmed only in what is sent, and PcfCode comes
        // from the user service. Profile! relies on the Required check above having rejected a
        // missing profile.
        var user = new UserModel
        {
            PcfCode = _userService.PcfCode,
            Civility = Civility,
            LastName = LastName?.Trim(),
            FirstName = FirstName?.Trim(),
            Email = Email,
            Profile = Profile!,
        };

        var created = await _loginService.CreateUser(user);
        // A null reply counts as a failure, and no event is raised.
        if (created is null)
        {
            return false;
        }

        // A returned user with ContactId 0 and no Id is how the service reports an e-mail that
        // already has a login. Handlers get the e-mail and names, with nulls turned into empty
        // strings, and the save still reports false.
        if (created.ContactId == 0 && string.IsNullOrEmpty(created.Id))
        {
            if (EmailAlreadyInUse is not null)
            {
                await EmailAlreadyInUse.Invoke((user.Email ?? string.Empty, user.FirstName ?? string.Empty, user.LastName ?? string.Empty));
            }
            return false;
        }

        if (UserCreated is not null)
        {
            await UserCreated.Invoke(created);
        }
        return true;
    }

    private bool IsValidField(string propertyName)
    {
        // Looks the property up by name on the runtime type; an unknown name makes the
        // null-forgiving dereference throw. TryValidateProperty runs that property's attributes
        // against its current value and keeps no result list.
        var value = GetType().GetProperty(propertyName)!.GetValue(this);
        return Validator.TryValidateProperty(value, new ValidationContext(this) { MemberName = propertyName }, null);
    }
}
