/*
 * Backs the e-mail change dialog. Properties write into an EmailModel held as Model, and both
 * new-address fields are trimmed. The static constructor ties EmailModel's validation to this view
 * model, and ValidateForm then checks the typed values. ActualEmail comes from the user service's
 * current user, both when built and once tiers are loaded. Reset keeps that address while clearing
 * the rest.
 */
using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.ViewModels.Forms;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel.UpdateViewModel;

/// <summary>
/// Change of the page's contact's login e-mail (the user service's current user): the new address typed twice and the current
/// password. Once saved, the user service's users are read again.
/// </summary>
public interface IEmailViewModel : IViewModel<EmailModel>, IUpdateViewModel, IWithFormViewModel
{
    string ActualEmail { get; set; }

    string? NewEmail { get; set; }

    string? ConfirmEmail { get; set; }

    string? ActualPassword { get; set; }
}

public class EmailViewModel : FormViewModelBase<EmailModel>, IEmailViewModel
{
    public const string ClientResourceQualifiedName = "Discovery.Client.Components.UserInformations.PersonalInformations.UpdateEmailModalLoc";

    private readonly IUserService _userService;
    private readonly ILoginService _loginService;

    static EmailViewModel()
    {
        // Runs once for the type, before the first instance is built.
        UseValidationOf<EmailViewModel, EmailModel>();
    }

    public EmailViewModel(IUserService userService, ILoginService loginService)
    {
        _userService = userService;
        _loginService = loginService;
        // Empty when there is no current user, since ActualEmail is not nullable.
        Model = new EmailModel { ActualEmail = userService.CurrentUser?.Email ?? string.Empty };
    }

    /// <summary>
    /// A null set is stored as an empty string.
    /// </summary>
    public string ActualEmail { get => Model.ActualEmail; set => Model.ActualEmail = value ?? string.Empty; }

    public string? NewEmail { get => Model.NewEmail; set => Model.NewEmail = value?.Trim(); }

    public string? ConfirmEmail { get => Model.ConfirmEmail; set => Model.ConfirmEmail = value?.Trim(); }

    public string? ActualPassword { get => Model.ActualPassword; set => Model.ActualPassword = value; }

    /// <summary>
    /// The password is not trimmed, so a password of " " alone counts as data. The e-mail fields
    /// are trimmed on set, so spaces alone there give an empty string and count as no data.
    /// </summary>
    public bool IsAnyDataInForm()
        => !string.IsNullOrEmpty(NewEmail) || !string.IsNullOrEmpty(ConfirmEmail) || !string.IsNullOrEmpty(ActualPassword);

    public void Reset()
    {
        // Falls back to the shown ActualEmail when there is no current user, so the address
        // survives the reset.
        Model = new EmailModel { ActualEmail = _userService.CurrentUser?.Email ?? ActualEmail };
        EditContext?.ResetValidation();
        StateHasChanged();
    }

    protected override async Task InitializeCoreAsync()
    {
        await _userService.WaitTiersLoadedTask;
        // Read again after tiers load, because the constructor may have run before the current
        // user was known.
        ActualEmail = _userService.CurrentUser?.Email ?? ActualEmail;
    }

    protected override async Task<bool> SaveCoreAsync()
    {
        if (!await ValidateForm())
        {
            return false;
        }

        var status = await _loginService.UpdateEmail(new EmailModel
        {
            ActualEmail = ActualEmail,
            NewEmail = NewEmail,
            ConfirmEmail = ConfirmEmail,
            ActualPassword = ActualPassword,
        });
        // On any status IsSuccess rejects, the form keeps its values and reports false.
        if (!status.IsSuccess())
        {
            return false;
        }

        if (_userService.CurrentUser is not null)
        {
            // The pages showing the address follow the user service's CurrentUser.
            await _loginService.LoadCurrentUser();
        }
        return true;
    }
}
