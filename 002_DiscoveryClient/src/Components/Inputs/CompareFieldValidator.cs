/*
 * Compares the values of two fields in the current edit form and shows one error message when they
 * match or differ against the MustBeIdentical setting. OnInitialized compiles a value getter for
 * each named field and registers it in _getValueFuncs, which GetFieldValue relies on later. A
 * change to either field re-checks that field against the other, while a form-wide validation
 * request checks both. DisplayErrorOn decides which fields carry the error, and the edit context
 * and component are refreshed only when an error was added or removed.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System.Diagnostics.CodeAnalysis;

namespace Discovery.Client.Components.Inputs;

public class CompareFieldValidator<TField> : FieldValidatorBase<TField>
{
    /// <summary>
    /// On which component the error message must be displayed.
    /// </summary>
    [Parameter]
    public CompareFieldMessageDisplay DisplayErrorOn { get; set; }

    /// <summary>
    /// In order to display the error message on the wanted component the field name need to be explicitly fill.
    /// </summary>
    [Parameter]
    public string? FieldNameA { get; set; }

    /// <summary>
    /// In order to display the error message on the wanted component the field name need to be explicitly fill.
    /// </summary>
    [Parameter]
    public string? FieldNameB { get; set; }

    /// <summary>
    /// Determine if the two fields must be equals or not.
    /// </summary>
    [Parameter]
    public bool MustBeIdentical { get; set; }

    protected override void OnInitialized()
    {

        base.OnInitialized();

        var fieldIdentifierA = CheckFieldIntegrity(FieldNameA);
        var fieldIdentifierB = CheckFieldIntegrity(FieldNameB);

        var fieldAGetValueFunc = CompileFunc(ref fieldIdentifierA);
        var fieldBGetValueFunc = CompileFunc(ref fieldIdentifierB);

        _getValueFuncs.Add(fieldIdentifierA, fieldAGetValueFunc);
        _getValueFuncs.Add(fieldIdentifierB, fieldBGetValueFunc);
    }

    protected override void ConnectEditContextEvents()
    {
        CurrentEditContext.OnFieldChanged += CurrentEditContext_OnFieldChanged;
        CurrentEditContext.OnValidationRequested += CurrentEditContext_OnValidationRequested;
    }

    protected override void DisconnectEditContextEvents()
    {
        CurrentEditContext.OnValidationRequested -= CurrentEditContext_OnValidationRequested;
        CurrentEditContext.OnFieldChanged -= CurrentEditContext_OnFieldChanged;
    }

    protected virtual bool IsFormContainsField(string fieldName)
        => fieldName == FieldNameA || fieldName == FieldNameB;

    protected virtual async Task<bool> ValidateFields()
    {
        // `|=` on bool does not short-circuit, so field B is always validated, even when field A
        // already reported a change.
        var hasChanges = await ValidateField(CurrentEditContext.Field(FieldNameA));
        hasChanges |= await ValidateField(CurrentEditContext.Field(FieldNameB));

        return hasChanges;
    }

    protected virtual Task<bool> ValidateField(FieldIdentifier fieldIdentifier)
    {
        FieldIdentifier fieldIdentifierA;
        FieldIdentifier fieldIdentifierB;
        bool isFieldDifferent;

        // The incoming field is taken as the current side, and IsFieldDifferent resolves the other
        // side's identifier from the edit context. A field that is neither A nor B returns false
        // and leaves the errors alone.
        if (fieldIdentifier.FieldName == FieldNameA)
        {
            fieldIdentifierA = fieldIdentifier;
            isFieldDifferent = IsFieldDifferent(fieldIdentifier, FieldNameB, out fieldIdentifierB);
        }
        else if (fieldIdentifier.FieldName == FieldNameB)
        {
            fieldIdentifierB = fieldIdentifier;
            isFieldDifferent = IsFieldDifferent(fieldIdentifier, FieldNameA, out fieldIdentifierA);
        }
        else
        {
            return Task.FromResult(false);
        }

        bool hasChanges = false;

        // Only if one of the fields has been modified, check the values.
        if ((MustBeIdentical == isFieldDifferent) && IsTargetFieldModified(ref fieldIdentifierA, ref fieldIdentifierB))
        {
            if (IsATargetField())
            {
                hasChanges |= PushError(fieldIdentifierA, ErrorMessage);
            }

            if (IsBTargetField())
            {
                hasChanges |= PushError(fieldIdentifierB, ErrorMessage);
            }
        }
        else
        {
            if (IsATargetField())
            {
                hasChanges |= RemoveError(fieldIdentifierA, ErrorMessage);
            }

            if (IsBTargetField())
            {
                hasChanges |= RemoveError(fieldIdentifierB, ErrorMessage);
            }
        }

        return Task.FromResult(hasChanges);
    }

    /// <summary>
    /// If DisplayErrorOn selects neither flag, this returns false, so ValidateField takes the
    /// removal branch.
    /// </summary>
    private bool IsTargetFieldModified(ref FieldIdentifier fieldIdentifierA, ref FieldIdentifier fieldIdentifierB)
    {
        bool hasChanges = false;

        if (IsATargetField())
        {
            hasChanges = CurrentEditContext.IsModified(fieldIdentifierA);
        }

        if (IsBTargetField())
        {
            hasChanges = CurrentEditContext.IsModified(fieldIdentifierB) || hasChanges;
        }

        return hasChanges;
    }

    /// <summary>
    /// DisplayErrorOn is tested as a bit flag, so a value that combines OnFieldA and OnFieldB
    /// places the error on both fields.
    /// </summary>
    private bool IsATargetField()
        => (DisplayErrorOn & CompareFieldMessageDisplay.OnFieldA) != 0;

    private bool IsBTargetField()
        => (DisplayErrorOn & CompareFieldMessageDisplay.OnFieldB) != 0;

    /// <summary>
    /// The whole message store and all errors are cleared first, so both fields are judged afresh.
    /// On cancellation the handler returns before StoreErrors and OnValidationEnd run.
    /// </summary>
    private async void CurrentEditContext_OnValidationRequested(object? sender, ValidationRequestedEventArgs e)
    {
        OnValidationStart();

        MessageStore.Clear();
        ClearErrors();

        bool hasChanges;
        try
        {
            hasChanges = await ValidateFields();
        }
        catch (OperationCanceledException)
        {
            return;
        }

        StoreErrors();

        if (hasChanges)
        {
            CurrentEditContext.NotifyValidationStateChanged();
            StateHasChanged();
        }

        OnValidationEnd();
    }

    /// <summary>
    /// The message store is emptied entirely, but ClearErrors gets only the changed field's
    /// identifier.
    /// </summary>
    protected virtual async void CurrentEditContext_OnFieldChanged(object? sender, FieldChangedEventArgs e)
    {
        var fieldName = e.FieldIdentifier.FieldName;
        if (!IsFormContainsField(fieldName))
        {
            return;
        }

        MessageStore.Clear();
        ClearErrors(e.FieldIdentifier);

        bool hasChanges;
        try
        {
            hasChanges = await ValidateField(e.FieldIdentifier);
        }
        catch (OperationCanceledException)
        {
            return;
        }

        StoreErrors();

        if (hasChanges)
        {
            CurrentEditContext.NotifyValidationStateChanged();
            StateHasChanged();
        }
    }

    private bool IsFieldDifferent(FieldIdentifier currentField, string otherFieldName, out FieldIdentifier otherFieldIdentifier)
    {
        otherFieldIdentifier = CurrentEditContext.Field(otherFieldName);

        var currentFieldValue = GetFieldValue(ref currentField);
        var otherFieldValue = GetFieldValue(ref otherFieldIdentifier);

        // Null-aware equality based on the current value's Equals. Both values null counts as
        // equal, "x" against null as different, and null against "x" as different, because the
        // fallback only tests whether the other value is null.
        return !(currentFieldValue?.Equals(otherFieldValue) ?? otherFieldValue is null);
    }
}
