/*
 * Flags an email field when the login service reports the address as already used. OnInitialized
 * registers a getter for the field so that ValidateField can read its current value. The
 * validation-requested and field-changed events both run ValidateField and store errors only when
 * it reports a change.
 */
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Inputs.Validations;
using Privivan.Common.Paginate;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System.Diagnostics.CodeAnalysis;

namespace Discovery.Client.Components.Inputs;

public class EmailInUseValidator : FieldValidatorBase<string>
{
    [Inject]
    private ILoginService LoginService { get; set; }

    [Parameter, NotNull]
    public string EmailFieldName { get; set; }

    [Parameter]
    public Dictionary<string, DiscoveryInputText> PairedFieldsName { get; set; } = new();

    [Parameter]
    public string? ActualEmail { get; set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        var fieldIdentifier = CurrentEditContext.Field(EmailFieldName);
        var getFieldValueFunc = CompileFunc(ref fieldIdentifier);
        _getValueFuncs.Add(fieldIdentifier, getFieldValueFunc);
    }

    protected override void ConnectEditContextEvents()
    {
        CurrentEditContext.OnValidationRequested += CurrentEditContext_OnValidationRequested;
        CurrentEditContext.OnFieldChanged += CurrentEditContext_OnFieldChanged;
    }

    protected override void DisconnectEditContextEvents()
    {
        CurrentEditContext.OnValidationRequested -= CurrentEditContext_OnValidationRequested;
        CurrentEditContext.OnFieldChanged -= CurrentEditContext_OnFieldChanged;
    }

    private async void CurrentEditContext_OnValidationRequested(object? sender, ValidationRequestedEventArgs e)
    {
        OnValidationStart();

        FieldIdentifier fieldIdentifier = CurrentEditContext.Field(EmailFieldName);

        MessageStore.Clear(fieldIdentifier);
        ClearErrors();

        if (await ValidateField(fieldIdentifier))
        {
            StoreErrors();
        }

        OnValidationEnd();
    }

    private async void CurrentEditContext_OnFieldChanged(object? sender, FieldChangedEventArgs e)
    {
        var fieldIdentifier = e.FieldIdentifier;
        if (fieldIdentifier.FieldName != EmailFieldName)
        {
            return;
        }

        OnFieldValidationStart(e.FieldIdentifier);

        MessageStore.Clear(fieldIdentifier);
        ClearErrors();

        // The field-changed path also calls NotifyValidationStateChanged after storing errors. The
        // validation-requested path only stores them.
        if (await ValidateField(e.FieldIdentifier))
        {
            StoreErrors();
            CurrentEditContext.NotifyValidationStateChanged();
        }

        OnFieldValidationEnd(e.FieldIdentifier);
    }

    private async Task<bool> ValidateField(FieldIdentifier fieldIdentifier)
    {
        bool hasChanges = false;

        string newPassword = GetFieldValue(ref fieldIdentifier);

        if (string.IsNullOrWhiteSpace(newPassword) || (!string.IsNullOrEmpty(ActualEmail) && newPassword == ActualEmail))
        {
            hasChanges |= RemoveError(fieldIdentifier, ErrorMessage);
        }
        else
        {
            OnFieldValidationStart(fieldIdentifier);

            // Only a result equal to false removes the error, and any other result pushes
            // ErrorMessage. Exceptions from the service are not caught in this method.
            var IsEmailUsed = await LoginService.CheckIfThisEmailIsAlreadyUsed(newPassword);

            if (IsEmailUsed == false)
            {
                hasChanges |= RemoveError(fieldIdentifier, ErrorMessage);
            }
            else
            {
                hasChanges |= PushError(fieldIdentifier, ErrorMessage);
            }

            OnFieldValidationEnd(fieldIdentifier);
        }

        return hasChanges;
    }
}
