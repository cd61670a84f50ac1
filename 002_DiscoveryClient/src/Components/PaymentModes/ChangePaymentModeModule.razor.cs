using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models.Bills;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Modals;
using Discovery.Client.Extensions;
using Discovery.ViewModels.Forms;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Components.PaymentModes;

public partial class ChangePaymentModeModule
{
    /// <summary>
    /// One model instance lives as long as the component; it is reset in place rather than
    /// replaced, so the EditForm keeps the same model.
    /// </summary>
    private readonly ChangePaymentModeModel _model = new();

    /// <summary>
    /// Show the button or not
    /// </summary>
    [Parameter]
    public bool ShowButton { get; set; } = true;

    /// <summary>
    /// Modal options object.
    /// <see cref="ModalOptions"/>
    /// </summary>
    private ModalOptions _modalOptions = null!;

    /// <summary>
    /// Modal razor component reference
    /// </summary>
    private Modal _modal = null!;

    /// <summary>
    /// Form reference.
    /// </summary>
    private EditForm _editForm = null!;

    #region Injections

    /// <summary>
    /// String localizer instance.
    /// </summary>
    [Inject] private IStringLocalizer<ChangePaymentModeModule> Loc { get; set; } = null!;

    /// <summary>
    /// Common Modal service used to show modal with custom view.
    /// </summary>
    [Inject] private IModalService ModalService { get; set; } = null!;

    [Inject] private IBillService BillService { get; set; } = null!;
    [Inject] private IUserService UserService { get; set; } = null!;

    #endregion

    #region Button parameters

    /// <summary>
    /// Modal button text value.
    /// </summary>
    [Parameter] public string ButtonText { get; set; } = null!;

    /// <summary>
    /// Button style.
    /// </summary>
    [Parameter] public CtaStyle? ButtonStyle { get; set; }

    /// <summary>
    /// Button size.
    /// </summary>
    [Parameter] public CtaSize ButtonSize { get; set; }

    /// <summary>
    /// Button type.
    /// </summary>
    [Parameter] public CtaType ButtonType { get; set; }

    /// <summary>
    /// Icon displayed in modal button.
    /// </summary>
    [Parameter] public Icons? ButtonIcon { get; set; }

    /// <summary>
    /// Icon style.
    /// </summary>
    [Parameter] public IconStyle? ButtonIconStyle { get; set; }

    #endregion
    /// <summary>
    /// Callback called when update is success.
    /// </summary>
    [Parameter]
    public EventCallback UpdateSuccess { get; set; }

    protected override void OnInitialized()
    {
        // Set up modal.
        _modalOptions = new ModalOptions(ModalType.Standard, Loc["ModalTitle"], null, Array.Empty<IModalButton>())
        {
            CssClass = "modal-width-35"
        };
        // Prefill with the cell phone number, falling back to the professional one when the cell
        // number is null or empty. ResetChangePaymentModeForm repeats this rule; keep both in
        // step.
        _model.Phone = string.IsNullOrEmpty(UserService.AuthentifiedUser.CellPhoneNumber) ? UserService.AuthentifiedUser.ProfessionalPhoneNumber : UserService.AuthentifiedUser.CellPhoneNumber;
    }

    /// <summary>
    /// Show modal.
    /// </summary>
    public async Task ShowModal()
    {
        // This completes only when the dialog closes. The form is reset on every outcome, so the
        // next opening starts from the stored number without old validation messages.
        var result = await _modal.Show(null);
        ResetChangePaymentModeForm();
        // Cancel yields false, so the success dialog appears only after a confirmed, successful
        // save.
        if ((bool)(result as ModalBoolResult)!)
        {
            await ModalService.ShowSuccessModal(Loc["SuccessModalTitle"], Loc["SuccessModalMessage"]);
        }
    }

    private void ResetChangePaymentModeForm()
    {
        _model.Phone = string.IsNullOrEmpty(UserService.AuthentifiedUser.CellPhoneNumber) ? UserService.AuthentifiedUser.ProfessionalPhoneNumber : UserService.AuthentifiedUser.CellPhoneNumber;
        _editForm.EditContext.ResetValidation();
    }

    private async Task<IModalResult> Save(IModalOptions options, IModal modal)
    {
        var success = await BillService.ChangePaymentModeAsync(_model);
        return new ModalBoolResult(success);
    }

    /// <summary>
    /// Used as the confirm button's close check. StateHasChanged re-renders so that
    /// ValidationMessage shows the errors found here.
    /// </summary>
    private Task<bool> Validate(IModalOptions options)
    {
        var isValid = _editForm.EditContext.Validate();
        StateHasChanged();
        return Task.FromResult(isValid);
    }
}
