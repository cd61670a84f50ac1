/*
 * Drives the mobile-phone change modal. The model starts with the current user's number, and
 * InitializeCoreAsync refreshes it once the tiers are loaded. SaveCoreAsync validates the form and
 * sends the four fields to the login service. On success it makes the new number the current one,
 * which Reset then keeps while emptying the rest of the form.
 */
using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.ViewModels.Forms;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel.UpdateViewModel;

/// <summary>
/// Change of the page's contact's mobile phone (the user service's current user): the new number typed twice and the current password.
/// Once saved, the new number is the current one and the user service's users are read again.
/// </summary>
public interface IMobilePhoneViewModel : IViewModel<MobilePhoneModel>, IUpdateViewModel, IWithFormViewModel
{
    string? ActualMobilePhone { get; set; }

    string? NewMobilePhone { get; set; }

    string? ConfirmMobilePhone { get; set; }

    string? ActualPassword { get; set; }
}

public class MobilePhoneViewModel : FormViewModelBase<MobilePhoneModel>, IMobilePhoneViewModel
{
    public const string ClientResourceQualifiedName = "Discovery.Client.Components.UserInformations.PersonalInformations.UpdateMobilePhoneModalLoc";

    private readonly IUserService _userService;
    private readonly ILoginService _loginService;

    static MobilePhoneViewModel()
    {
        // The static constructor runs once, before the first instance, and registers validation
        // for this view model and model pair.
        UseValidationOf<MobilePhoneViewModel, MobilePhoneModel>();
    }

    public MobilePhoneViewModel(IUserService userService, ILoginService loginService)
    {
        _userService = userService;
        _loginService = loginService;
        // Filled at construction so the field shows a number even before InitializeCoreAsync has
        // awaited the tiers.
        Model = new MobilePhoneModel { ActualMobilePhone = userService.CurrentUser?.CellPhoneNumber };
    }

    public string? ActualMobilePhone { get => Model.ActualMobilePhone; set => Model.ActualMobilePhone = value; }

    public string? NewMobilePhone { get => Model.NewMobilePhone; set => Model.NewMobilePhone = value; }

    public string? ConfirmMobilePhone { get => Model.ConfirmMobilePhone; set => Model.ConfirmMobilePhone = value; }

    public string? ActualPassword { get => Model.ActualPassword; set => Model.ActualPassword = value; }

    /// <summary>
    /// ActualMobilePhone is left out because it is prefilled, so it alone does not count as typed
    /// data.
    /// </summary>
    public bool IsAnyDataInForm()
        => !string.IsNullOrEmpty(NewMobilePhone) || !string.IsNullOrEmpty(ConfirmMobilePhone) || !string.IsNullOrEmpty(ActualPassword);

    /// <summary>Keeps the current number (the one just saved, after a save).</summary>
    public void Reset()
    {
        // A new model drops the new number, its confirmation and the password. ActualMobilePhone
        // is read from the old model before it is replaced.
        Model = new MobilePhoneModel { ActualMobilePhone = ActualMobilePhone };
        // EditContext can be null when no form is bound, and then only the model is reset.
        EditContext?.ResetValidation();
        StateHasChanged();
    }

    protected override async Task InitializeCoreAsync()
    {
        // If CurrentUser is still null after the tiers load, the number set by the constructor
        // stays.
        await _userService.WaitTiersLoadedTask;
        ActualMobilePhone = _userService.CurrentUser?.CellPhoneNumber ?? ActualMobilePhone;
    }

    protected override async Task<bool> SaveCoreAsync()
    {
        if (!await ValidateForm())
        {
            return false;
        }

        // Sends a separate model that holds the four current field values.
        var status = await _loginService.UpdateMobilePhone(new MobilePhoneModel
        {
            ActualMobilePhone = ActualMobilePhone,
            NewMobilePhone = NewMobilePhone,
            ConfirmMobilePhone = ConfirmMobilePhone,
            ActualPassword = ActualPassword,
        });
        // On failure the typed fields and the current number are left as they were.
        if (!status.IsSuccess())
        {
            return false;
        }

        // Must come before any Reset, because Reset keeps ActualMobilePhone and the modal then
        // shows the saved number.
        ActualMobilePhone = NewMobilePhone;
        if (_userService.CurrentUser is not null)
        {
            // The pages showing the number follow the user service's CurrentUser.
            await _loginService.LoadCurrentUser();
        }
        return true;
    }
}
