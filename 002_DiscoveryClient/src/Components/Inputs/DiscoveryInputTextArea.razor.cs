/*
 * Wraps a textarea for Blazor forms, binding its string value to a parent and, when edit-form mode
 * is on, to a cascaded EditContext. SetParametersAsync applies the parameters directly, captures
 * the EditContext and field identifier once, and passes an empty parameter view to the base. Edits
 * flow through CurrentValue, which updates Value, invokes ValueChanged and notifies the
 * EditContext. The remaining properties turn parameters and unmatched attributes into CSS class
 * and style strings for the markup.
 */
using Privivan.Blazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Discovery.Client.Components.Inputs;

public partial class DiscoveryInputTextArea : AsyncValidatedInputBase, IDisposable
{
    #region Private Members

    /// <summary>
    /// Collects unmatched attributes and is passed by ref to DiscoveryInputHelper, which can
    /// therefore swap in a different instance.
    /// </summary>
    private       Dictionary<string, object> _additionalAttributes;
    #endregion

    #region Public Members

    [CascadingParameter]
    private EditContext CascadedEditContext { get; set; }

    /// <summary>
    /// A plain property here, so assigning it, even from a parent, raises no change callback.
    /// </summary>
    [Parameter]
    public string? Value { get; set; }

    [Parameter]
    public EventCallback<string?> ValueChanged { get; set; }

    [Parameter]
    public Expression<Func<string>> ValueExpression { get; set; }

    /// <summary>
    /// Each instance gets a fresh GUID string when the parent passes no Id.
    /// </summary>
    [Parameter]
    public string Id { get; set; } = Guid.NewGuid().ToString();

    [Parameter]
    public string? Label { get; set; }

    [Parameter]
    public bool Resizable { get; set; }

    [Parameter]
    public string? Height { get; set; }
    #endregion

    #region Overloaded Methods

    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object> AdditionalAttributes
    {
        get => _additionalAttributes;

        set => _additionalAttributes = value;
    }

    public ElementReference ElementReference { get; private set; }

    private EditContext EditContext { get; set; }

    private FieldIdentifier FieldIdentifier { get; set; }

    public override Task SetParametersAsync(ParameterView parameters)
    {
        parameters.SetParameterProperties(this);

        if (UseEditForm)
        {
            // The context is fixed on the first call that carries a cascaded one. Later calls with
            // a different instance throw instead of rebinding.
            if (EditContext is null)
            {
                if (CascadedEditContext is not null)
                {
                    if (ValueExpression is null)
                    {
                        throw new InvalidOperationException(
                            $"{GetType()} requires a key for the 'ValueExpression' " +
                            $"parameter. Normally this is provided automatically when using 'bind-Value'.");
                    }


                    EditContext = CascadedEditContext;

                    FieldIdentifier = FieldIdentifier.Create(ValueExpression);
                }
            }
            else if (CascadedEditContext is not null &&
                     CascadedEditContext != EditContext)
            {
                var member = new { EditContext };

                throw new InvalidOperationException(
                    $"{GetType()} does not support changing the {nameof(member.EditContext)} dynamically.");
            }

            // Runs on every parameter pass once a context exists.
            if (EditContext is not null)
            {
                DiscoveryInputHelper.SetAdditionalAttributesIfValidationFailed(EditContext,
                                                                               FieldIdentifier,
                                                                               ref _additionalAttributes);
            }
        }

        // Parameters are already assigned above, so the base gets an empty view and does not
        // assign them again.
        return base.SetParametersAsync(ParameterView.Empty);
    }

    protected override FieldIdentifier[] CreateFieldIdentifiers()
    {
        return new[] { FieldIdentifier.Create(ValueExpression) };
    }

    #endregion

    #region Auto Properties

    /// <summary>
    /// Resizable defaults to false, so the textarea gets "unresizable" unless the parent sets it to
    /// true.
    /// </summary>
    private string UnresizableCssClass
    {
        get
        {
            if (!Resizable)
            {
                return "unresizable";
            }


            return string.Empty;
        }
    }

    /// <summary>
    /// Height is appended as given: "120px" gives "height:120px" with no trailing semicolon, while
    /// null or empty yields no style.
    /// </summary>
    private string HeightStyle
    {
        get
        {
            if (!string.IsNullOrEmpty(Height))
            {
                return "height:" + Height;
            }


            return string.Empty;
        }
    }

    /// <summary>
    /// The getter maps null to an empty string, but the setter compares with the raw Value. So when
    /// Value is null, writing "" stores "", raises ValueChanged and notifies the field.
    /// ValueChanged is not awaited.
    /// </summary>
    private string CurrentValue

    {
        get => Value ?? string.Empty;

        set
        {
            if (value == Value)
            {
                return;
            }

            Value = value;

            if (ValueChanged.HasDelegate)
            {
                ValueChanged.InvokeAsync(Value);
            }

            EditContext?.NotifyFieldChanged(FieldIdentifier);
        }
    }

    /// <summary>
    /// Same rule as the text input: disabled with class "note" gives "disabled note", not disabled
    /// gives " note", and no string class gives just the prefix or an empty string.
    /// </summary>
    private string CssClass
    {
        get
        {
            string additionalDisabledLabel = Disabled ? "disabled" : string.Empty;
            if (AdditionalAttributes is null || !AdditionalAttributes.TryGetValue("class", out var cssClass))
            {
                return additionalDisabledLabel;
            }

            string cssClassStr = cssClass as string;

            if (cssClassStr is null)
            {
                return additionalDisabledLabel;
            }


            return additionalDisabledLabel + " " + cssClassStr;
        }
    }

    /// <summary>
    /// Empty when UseEditForm is off; otherwise the EditContext's validation classes for the field.
    /// </summary>
    private string FieldIdentifierCssClass => UseEditForm ? EditContext.FieldCssClass(FieldIdentifier) : string.Empty;

    /// <summary>
    /// Only a boxed bool true marks the textarea disabled.
    /// </summary>
    private bool Disabled => AdditionalAttributes is not null &&
                             AdditionalAttributes.TryGetValue("disabled", out var attr) &&
                             attr is bool disabled &&
                             disabled;

    #endregion
}
