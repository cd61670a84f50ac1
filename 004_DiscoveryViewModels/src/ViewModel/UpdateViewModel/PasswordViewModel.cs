/*
 * Backs the password change dialog. Properties write into a PasswordModel held as Model, and the
 * static constructor ties that model's validation to this view model. Saving validates the form,
 * sends the three values to the login service and reports whether the returned status is a
 * success. Nothing is trimmed, so every character typed is sent.
 */
using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.ViewModels.Forms;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel.UpdateViewModel;

/// <summary>
/// Change of the signed-in user's password: the current one, and the new one typed twice (it must
/// follow the password rules).
/// </summary>
public interface IPasswordViewModel : IViewModel<PasswordModel>, IUpdateViewModel, IWithFormViewModel
{
    string? ActualPassword { get; set; }

    string? Password { get; set; }

    string? ConfirmPassword { get; set; }
}

public class PasswordViewModel : FormViewModelBase<PasswordModel>, IPasswordViewModel
{
    public const string ClientResourceQualifiedName = "Discovery.Client.Components.UserInformations.PersonalInformations.UpdatePasswordModal";

    private readonly ILoginService _loginService;

    static PasswordViewModel()
    {
        UseValidationOf<PasswordViewModel, PasswordModel>();
    }

    public PasswordViewModel(ILoginService loginService)
    {
        _loginService = loginService;
        Model = new PasswordModel();
    }

    public string? ActualPassword { get => Model.ActualPassword; set => Model.ActualPassword = value; }

    public string? Password { get => Model.Password; set => Model.Password = value; }

    public string? ConfirmPassword { get => Model.ConfirmPassword; set => Model.ConfirmPassword = value; }

    /// <summary>
    /// Any non-empty value counts as data, including spaces.
    /// </summary>
    public bool IsAnyDataInForm()
        => !string.IsNullOrEmpty(ActualPassword) || !string.IsNullOrEmpty(Password) || !string.IsNullOrEmpty(ConfirmPassword);

    public void Reset()
    {
        // A fresh model empties all three values; ResetValidation clears the messages already
        // shown.
        Model = new PasswordModel();
        EditContext?.ResetValidation();
        StateHasChanged();
    }

    protected override async Task<bool> SaveCoreAsync()
    {
        // An invalid form stops here, without calling the login service.
        if (!await ValidateForm())
        {
            return false;
        }

        var status = await _loginService.UpdatePassword(new PasswordModel
        {
            ActualPassword = ActualPassword,
            Password = Password,
            ConfirmPassword = ConfirmPassword,
        });
        // The typed values stay in the form even after success; only Reset clears them.
        return status.IsSuccess();
    }
}
