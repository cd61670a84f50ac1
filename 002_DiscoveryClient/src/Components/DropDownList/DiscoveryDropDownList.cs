/*
 * A Blazor dropdown that holds a selected string, raises change callbacks only when the value
 * actually differs, and can tie itself to a cascaded EditContext for validation.
 * SetParametersAsync assigns the incoming parameters. With UseEditForm on, its first pass captures
 * the EditContext and a FieldIdentifier built from ValueExpression, and later passes insist on the
 * same context. CurrentValue is the write path: it updates Value, fires ValueChanged and notifies
 * the EditContext. The CSS class properties read validation state from that same context and
 * field.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Discovery.Client.Components.Inputs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace Discovery.Client.Components.DropDownList;

public partial class DiscoveryDropDownList : ComponentBase
{
    private Dictionary<string, object>? _additionalAttributes;
    private string? _value;

    [CascadingParameter] private EditContext? CascadedEditContext { get; set; }

    [Parameter] public string? Label { get; set; }

    /// <summary>
    /// The animation class applies only when a label is present; a null or empty Label yields no
    /// class.
    /// </summary>
    private string AbsoluteLabelClass => string.IsNullOrEmpty(Label) ? string.Empty : "absolute-label-animated";


    [Parameter] public string PlaceHolder { get; set; } = string.Empty;

    [Parameter] public Dictionary<string, string> Choices { get; set; } = null!;

    [Parameter] public CtaIconPosition IconPosition { get; set; } = CtaIconPosition.Both;

    [Parameter] public string? Id { get; set; }

    /// <summary>
    /// For example, an Icon with IconPosition Both gives "select-icon-both"; with no Icon the
    /// result is empty whatever the position.
    /// </summary>
    private string SelectLeftIconClass =>
        Icon == null ? string.Empty : "select-icon-" + IconPosition.ToString().ToLower();

    [Parameter] public Icons? Icon { get; set; }

    [Parameter] public bool Disabled { get; set; }


    [Parameter]
    public string? Value
    {
        get => _value;
        set
        {
            // Returning early on an equal value stops a re-render that passes back the same bound
            // value from raising OnChange again.
            if (EqualityComparer<string?>.Default.Equals(_value, value))
                return;

            _value = value;
            if (OnChange.HasDelegate)
                OnChange.InvokeAsync(Value);
        }
    }

    [Parameter] public EventCallback<string> ValueChanged { get; set; }

    [Parameter] public Expression<Func<string>> ValueExpression { get; set; } = null!;

    [Parameter] public EventCallback<string> OnChange { get; set; }

    [Parameter] public bool UseEditForm { get; set; } = true;

    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object>? AdditionalAttributes
    {
        get => _additionalAttributes;
        set => _additionalAttributes = value;
    }

    private string CurrentValue
    {
        // The null-forgiving operator hides that Value is null until something is selected or
        // bound.
        get => Value!;
        set
        {
            // Because assigning Value also raises OnChange, a user change fires OnChange first and
            // then ValueChanged.
            if (EqualityComparer<string>.Default.Equals(Value, value))
                return;

            Value = value;
            if (ValueChanged.HasDelegate)
                ValueChanged.InvokeAsync(Value);

            // EditContext is assigned only when UseEditForm was true during SetParametersAsync, so
            // this guard must stay in step with that setting.
            if (UseEditForm)
                EditContext!.NotifyFieldChanged(ValueFieldIdentifier);
        }
    }

    private bool ItemSelected => !string.IsNullOrEmpty(Value);
    private string ItemSelectedClass => ItemSelected ? "item-selected" : string.Empty;

    /// <summary>
    /// For example, a "class" attribute of "wide" with field classes "modified valid" yields "wide
    /// modified valid".
    /// </summary>
    private string CssClass =>
        AdditionalAttributes != null && AdditionalAttributes.TryGetValue("class", out var @class) && @class is string classText
            ? classText + " " + FieldCssClass
            : FieldCssClass;

    private string FieldCssClass => UseEditForm ? EditContext!.FieldCssClass(ValueFieldIdentifier) : string.Empty;

    private EditContext? EditContext { get; set; }

    private FieldIdentifier ValueFieldIdentifier { get; set; }


    public override Task SetParametersAsync(ParameterView parameters)
    {
        // Parameters are set here directly, so the base call at the end passes an empty view to
        // run the lifecycle without applying them twice.
        parameters.SetParameterProperties(this);

        if (UseEditForm)
        {
            // The context and field identifier are captured once, on the first parameter pass.
            if (EditContext == null)
            {
                if (CascadedEditContext == null)
                    throw new InvalidOperationException($"{GetType()} requires a cascading parameter " +
                                                        $"of type {nameof(EditContext)}. For example, you can use {GetType().FullName} inside " +
                                                        $"an {nameof(EditForm)}.");

                if (ValueExpression == null)
                    throw new InvalidOperationException($"{GetType()} requires a key for the '{nameof(ValueExpression)}' " +
                                                        $"parameter. Normally this is provided automatically when using 'bind-Value'.");

                EditContext = CascadedEditContext;
                ValueFieldIdentifier = FieldIdentifier.Create(ValueExpression);
            }
            else if (CascadedEditContext != EditContext)
                throw new InvalidOperationException($"{GetType()} does not support changing the {nameof(EditContext)} dynamically.");

            // The attributes are passed by reference so the helper can alter them according to the
            // field's state on every parameter pass.
            DiscoveryInputHelper.SetAdditionalAttributesIfValidationFailed(EditContext, ValueFieldIdentifier, ref _additionalAttributes);
        }

        return base.SetParametersAsync(ParameterView.Empty);
    }
}
