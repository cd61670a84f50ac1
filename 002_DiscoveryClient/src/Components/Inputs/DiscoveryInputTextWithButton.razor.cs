/*
 * Wraps a text input paired with a button for Blazor forms, keeping its value in sync with a
 * parent binding and a cascaded EditContext. SetParametersAsync applies parameters itself,
 * captures the EditContext and field identifier once, and gives the base an empty parameter view.
 * Edits pass through CurrentValue, which sets Value (raising OnChangeCallBack), then invokes
 * ValueChanged and the field-changed notification. Button clicks are forwarded through
 * OnClickedCallBack, and a media-query snapshot taken at initialization picks a width class for
 * mobile layouts.
 */
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using ZalnoMex.Blazor.MVVM;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Discovery.Client.Components.Inputs;

public partial class DiscoveryInputTextWithButton : AsyncValidatedInputBase
{
    #region Private Members

    private Dictionary<string, object> _additionalAttributes;

    /// <summary>
    /// Assigned only in OnInitialized, so it holds a single snapshot that this class never
    /// refreshes.
    /// </summary>
    private MediaQueries _mediaQueries = null!;

    [Inject]
    private IMediaQueriesService _mediaQueriesService { get; set; } = null!;

    private string _value;
    #endregion


    #region Public Members

    [Parameter]
    public int? MaxLengthInput { get; set; }

    [Parameter]
    public string Id { get; set; }

    [Parameter]
    public string? Label { get; set; }

    [Parameter]
    public string? Value
    {
        get => _value;
        // Only a real change is stored; it then raises OnChangeCallBack without awaiting it, also
        // when the change comes from a parent parameter.
        set
        {
            if (_value == value)
            {
                return;
            }

            _value = value;

            if (OnChangeCallBack.HasDelegate)
            {
                OnChangeCallBack.InvokeAsync(new ChangeEventArgs { Value = _value });
            }
        }
    }

    /// <summary>
    /// Taken as a parameter here rather than read from the unmatched attributes.
    /// </summary>
    [Parameter]
    public string? AutoComplete { get; set; }

    [Parameter]
    public EventCallback<string?> ValueChanged { get; set; }

    [Parameter]
    public Expression<Func<string>> ValueExpression { get; set; }

    [Parameter]
    public RenderFragment? TooltipTemplate { get; set; }

    [CascadingParameter]
    private EditContext CascadedEditContext { get; set; }

    [Parameter]
    public EventCallback<ChangeEventArgs> OnInputCallBack { get; set; }

    [Parameter]
    public EventCallback<ChangeEventArgs> OnChangeCallBack { get; set; }

    [Parameter]
    public EventCallback<EventArgs> OnClickedCallBack { get; set; }
    #endregion

    #region Overloaded Methods

    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object> AdditionalAttributes
    {
        get => _additionalAttributes;

        set => _additionalAttributes = value;
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Read once, so Width reflects the device state at initialization.
        _mediaQueries = _mediaQueriesService.GetMediaQueries();
    }
    private EditContext EditContext { get; set; }
    private FieldIdentifier FieldIdentifier { get; set; }

    public override Task SetParametersAsync(ParameterView parameters)
    {
        parameters.SetParameterProperties(this);

        if (UseEditForm)
        {
            // Captured once from the first cascaded context, which then requires ValueExpression.
            // A later, different instance throws rather than rebinding.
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

            // Runs on every parameter pass once a context exists, passing the attribute dictionary
            // by reference.
            if (EditContext is not null)
            {
                DiscoveryInputHelper.SetAdditionalAttributesIfValidationFailed(EditContext,
                                                                               FieldIdentifier,
                                                                               ref _additionalAttributes);
            }
        }

        // Every parameter is already assigned above, so the base receives an empty view.
        return base.SetParametersAsync(ParameterView.Empty);
    }

    protected override FieldIdentifier[] CreateFieldIdentifiers()
    {
        return new[] { FieldIdentifier.Create(ValueExpression) };
    }

    #endregion

    #region Auto Properties

    /// <summary>
    /// No "disabled" prefix is added here. The class attribute is returned as is when it is a
    /// string, otherwise an empty string.
    /// </summary>
    private string CssClass
    {
        get
        {
            if (AdditionalAttributes is not null &&
                AdditionalAttributes.TryGetValue("class", out var cssClass) &&
                cssClass is string cssClassStr)
            {
                return cssClassStr;
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Empty when UseEditForm is off; otherwise the EditContext's validation classes for the field.
    /// </summary>
    private string FieldIdentifierCssClass => UseEditForm ? EditContext.FieldCssClass(FieldIdentifier) : string.Empty;

    /// <summary>
    /// Only a boxed bool true counts as disabled.
    /// </summary>
    private bool Disabled => AdditionalAttributes is not null &&
                             AdditionalAttributes.TryGetValue("disabled", out var attr) &&
                             attr is bool disabled &&
                             disabled;

    /// <summary>
    /// Setting "b" over "a" stores it via Value, which raises OnChangeCallBack. It then invokes
    /// ValueChanged and notifies the EditContext when one was captured. An equal value returns at
    /// once.
    /// </summary>
    private string CurrentValue

    {
        get => Value;

        set
        {
            if (EqualityComparer<string>.Default.Equals(Value, value))
            {
                return;
            }


            Value = value;

            if (ValueChanged.HasDelegate)
            {
                ValueChanged.InvokeAsync(value);
            }

            EditContext?.NotifyFieldChanged(FieldIdentifier);
        }
    }


    public ElementReference ElementReference { get; private set; }
    #endregion


    #region Variables left to sort

    /// <summary>
    /// Returns "MobileWidth" only when the snapshot exists and reports a mobile device; a null
    /// snapshot falls through to the empty string.
    /// </summary>
    private string Width
    {
        get
        {
            if (_mediaQueries is { IsMobile: true })
            {
                return "MobileWidth";
            }


            return string.Empty;
        }
    }
    #endregion

    #region Events

    private async Task OnInput(ChangeEventArgs changeEventArgs)
    {
        if (OnInputCallBack.HasDelegate)
        {
            await OnInputCallBack.InvokeAsync(changeEventArgs);
        }
    }

    /// <summary>
    /// EventCallback.InvokeAsync on an unset callback completes without doing anything, so unlike
    /// OnInput there is no HasDelegate check.
    /// </summary>
    private async Task OnClicked(EventArgs eventArgs)
    {
        await OnClickedCallBack.InvokeAsync(eventArgs);
    }
    #endregion
}
