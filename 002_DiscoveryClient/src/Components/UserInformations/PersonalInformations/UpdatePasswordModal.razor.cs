/*
 * Binds the form to IPasswordViewModel: after the first render the form's EditContext is handed to
 * the view model, which then validates and saves. ValidateForm and SaveViewAsync are the calls the
 * desktop dialog makes; SaveAndCloseAsync and DiscardChangeAndCloseAsync serve the mobile menu.
 */
using Discovery.BusinessLogic.Models;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.Client.Shared;
using Discovery.ViewModels.ViewModel.UpdateViewModel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.UserInformations.PersonalInformations;

/// <summary>
/// Change of the password: the current one, the new one and its confirmation. On desktop the
/// dialog's buttons save (SecurityAndConnexion); on mobile the form has its own save and cancel.
/// </summary>
public partial class UpdatePasswordModal : ViewBase<IPasswordViewModel, PasswordModel>, IUpdateSecurityAndConnexionModal
{
    [Inject] private IStringLocalizer<UpdatePasswordModal> Loc { get; set; } = null!;
    [Inject] private IStringLocalizer<PersonalInformation> PersonalInformationLoc { get; set; } = null!;
    [CascadingParameter] private NavMenuMobileHandle? NavMenuMobileHandle { get; set; }
    [CascadingParameter] private ErrorScrollerHandle? ErrorScrollerHandle { get; set; }

    private EditForm _editForm = null!;

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        if (firstRender)
        {
            // _editForm is only assigned once the form has rendered, so its EditContext cannot be
            // handed over any earlier.
            ViewModel.EditContext = _editForm.EditContext;
        }
    }

    public async Task<bool> ValidateForm()
    {
        if (await ViewModel.ValidateForm())
        {
            return true;
        }

        // When no ErrorScrollerHandle cascades, a failed validation just returns false without
        // moving focus.
        if (ErrorScrollerHandle is not null)
        {
            await ErrorScrollerHandle.FocusInErrorInput();
        }
        return false;
    }

    public async Task<bool> SaveViewAsync()
    {
        return await ViewModel.SaveAsync();
    }

    private async Task SaveAndCloseAsync()
    {
        // Saving runs only after validation passes, and the form is reset and the menu closed only
        // when saving succeeds, so a failed save keeps what was typed.
        if (await ValidateForm() && await SaveViewAsync())
        {
            ViewModel.Reset();
            await NavMenuMobileHandle!.CloseMenu();
        }
    }

    private async Task DiscardChangeAndCloseAsync()
    {
        ViewModel.Reset();
        await NavMenuMobileHandle!.CloseMenu();
    }
}
