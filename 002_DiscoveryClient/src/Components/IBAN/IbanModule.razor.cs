/*
 * Lets a user view the stored IBAN and BIC and replace them through a modal form. If either value
 * is not passed in as a parameter, the component fetches both from IIbanService during
 * initialization and formats the IBAN into four-character groups for display. ShowModal opens the
 * modal, clears the form once it returns, and shows a success modal when the result signals
 * success. Validation runs the edit form's checks, and saving sends the shared model to the
 * service, raises UpdateSuccess on success and wraps the outcome in a ModalBoolResult.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models.IBAN;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.IBAN;
using Discovery.Client.Components.Modals;
using Discovery.Client.Extensions;
using Discovery.ViewModels.Forms;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Components.IBAN;

public partial class IbanModule : ComponentBase
{
    /// <summary>
    /// Shared by the form, saving and reset; it holds both the displayed current IBAN and the newly
    /// entered values.
    /// </summary>
    private readonly IbanModel _model = new();
    private IModalOptions _modalOptions = null!;
    private Modal? _modal;
    private EditForm? _editForm;

    [Parameter] public string? ButtonText { get; set; }
    [Parameter] public CtaSize ButtonSize { get; set; }
    [Parameter] public CtaStyle? ButtonStyle { get; set; }
    [Parameter] public CtaType ButtonType { get; set; }
    [Parameter] public Icons? ButtonIcon { get; set; }
    [Parameter] public IconStyle? ButtonIconStyle { get; set; }
    [Parameter] public bool ShowButton { get; set; } = true;
    [Parameter] public string? CurrentIban { get; set; }
    [Parameter] public string? CurrentBic { get; set; }
    [Parameter] public EventCallback UpdateSuccess { get; set; }
    [Parameter] public bool DisabledButton { get; set; }

    [Inject] private IStringLocalizer<IbanModule> Loc { get; set; } = null!;
    [Inject] private IModalService ModalService { get; set; } = null!;
    [Inject] private IIbanService IbanService { get; set; } = null!;

    /// <summary>
    /// Current details are shown only when both values are non-empty.
    /// </summary>
    private bool ShowCurrentIban => !string.IsNullOrEmpty(CurrentIban) && !string.IsNullOrEmpty(CurrentBic);

    protected override void OnInitialized()
    {
        _modalOptions = new ModalOptions(ModalType.Primary, Loc["ModalTitle"], null!)
        {
            CssClass = "modal-min-width"
        };

        // Copies the parameter before the async load, which replaces it when either value was
        // missing.
        _model.CurrentIban = CurrentIban;
    }

    protected override async Task OnInitializedAsync()
    {
        // If either value is missing, both are fetched and overwritten from the response.
        if (string.IsNullOrEmpty(CurrentIban) || string.IsNullOrEmpty(CurrentBic))
        {
            var ibanResponse = await IbanService.GetIbanAsync();

            CurrentIban = _model.CurrentIban = IbanDisplay(ibanResponse.Iban);
            CurrentBic = ibanResponse.Bic;
        }
    }

    public async Task ShowModal()
    {
        var result = await _modal!.Show();

        // Clears the entered IBAN, BIC and consent whatever the result, so the next opening starts
        // empty.
        ResetForm();

        if (result as ModalBoolResult)
        {
            // show successful actions modal
            await ModalService.ShowSuccessModal(Loc["SuccessTitle"], Loc["SuccessMessage"]);
        }
    }

    private Task<bool> ValidateForm(IModalOptions options)
    {
        // Uses EditContext.Validate, which also refreshes the validation messages; _editForm must
        // already be assigned.
        return Task.FromResult(_editForm!.EditContext.Validate());
    }

    private async Task<IModalResult> SaveIban(IModalOptions options, IModal modal)
    {
        var saveSucceeded = await IbanService.SaveIbanAsync(_model);

        if (saveSucceeded)
        {
            if (UpdateSuccess.HasDelegate)
            {
                UpdateSuccess.InvokeAsync();
            }
        }

        // The result carries the service's success flag.
        return new ModalBoolResult(saveSucceeded);
    }

    private void ResetForm()
    {
        if (_model is null) return;

        _model.Iban = null;
        _model.Bic = null;
        _model.Consent = false;

        // Drops messages left over from the previous attempt.
        _editForm!.EditContext.ResetValidation();
    }

    private static string IbanDisplay(string iban)
    {
        if (string.IsNullOrEmpty(iban))
        {
            return string.Empty;
        }

        // Groups are joined by two spaces, so a 10-character value becomes three groups of 4, 4
        // and 2.
        return string.Join("  ", SplitNumber(iban));
    }

    private static IEnumerable<string> SplitNumber(string word)
    {
        // Ceiling division: for length 10, 10 / 4 is 2, and the remainder of 2 raises limit to 3.
        var limit = word.Length / 4;
        if (word.Length % 4 != 0)
        {
            ++limit;
        }

        for (var i = 0; i < limit; i++)
        {
            var end = i * 4 + 4;
            // Clamps the last chunk: for i = 2, end is 12, which is cut to 10, yielding 2
            // characters.
            if (end > word.Length)
            {
                end = word.Length;
            }

            yield return word.Substring(i * 4, end - i * 4);
        }
    }
}
