/*
 * Wraps a text input for Blazor forms, keeping its string value in sync with a parent binding and,
 * in edit-form mode, a cascaded EditContext. SetParametersAsync assigns the parameters itself,
 * captures the EditContext and field identifier the first time a cascaded context appears, and
 * hands an empty parameter view to the base. Writes from the markup go through CurrentValue, which
 * stores the value and then raises OnChangeCallBack, ValueChanged and the field-changed
 * notification in that order. When AcceptedChars is set, a JavaScript "registerInput" call follows
 * the first render and "unregisterInput" runs on disposal, both only on an in-process JS runtime.
 */
using Privivan.Blazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Discovery.Client.Components.Inputs;

public partial class DiscoveryInputText : AsyncValidatedInputBase, IDisposable
{
    #region Private Members

    /// <summary>
    /// Filled through CaptureUnmatchedValues and passed by ref to DiscoveryInputHelper, so the
    /// helper can replace the dictionary instance itself, not only its entries.
    /// </summary>
    private Dictionary<string, object> _additionalAttributes;

    private string _value;


    /// <summary>
    /// Set on the first Dispose call so the JavaScript unregister call is made at most once.
    /// </summary>
    private bool _disposedValue;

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
        // Comparing with the backing field first means an unchanged value raises nothing,
        // including when a parent re-renders with the same binding. The callback task is not
        // awaited, so the setter returns before any handler finishes.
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

    [Parameter]
    public EventCallback<string?> ValueChanged { get; set; }

    [Parameter]
    public string? AcceptedChars { get; set; }

    /// <summary>
    /// Required to build the FieldIdentifier once an EditContext is cascaded; bind-Value supplies
    /// it.
    /// </summary>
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


    [Inject]
    private IJSRuntime JSRuntime { get; set; }

    #endregion


    #region Constructors

    public DiscoveryInputText()
    {
    }

    #endregion

    #region Overloaded Methods

    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object> AdditionalAttributes
    {
        get => _additionalAttributes;

        set => _additionalAttributes = value;
    }
    private EditContext EditContext { get; set; }
    private FieldIdentifier FieldIdentifier { get; set; }

    public override Task SetParametersAsync(ParameterView parameters)
    {
        // Assigning the parameters here also runs the Value setter, so OnChangeCallBack can fire
        // before any EditContext handling below.
        parameters.SetParameterProperties(this);

        if (UseEditForm)
        {
            // The context is captured only once. The first call that sees a cascaded context
            // requires ValueExpression and fixes FieldIdentifier. Without a cascaded context both
            // stay unset and the next call tries again.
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
                // Reached when a different cascaded instance arrives after capture; the same
                // instance or a missing one passes. The anonymous object only supplies the text
                // "EditContext" for the message.
                var member = new { EditContext };

                throw new InvalidOperationException(
                    $"{GetType()} does not support changing the {nameof(member.EditContext)} dynamically.");
            }

            if (EditContext is not null)
            {
                // Runs on every parameter pass once a context exists, handing over the attribute
                // dictionary by reference.
                DiscoveryInputHelper.SetAdditionalAttributesIfValidationFailed(EditContext,
                                                                               FieldIdentifier,
                                                                               ref _additionalAttributes);
            }
        }

        // Every parameter is already assigned above, so the base receives an empty view rather
        // than assigning them a second time.
        return base.SetParametersAsync(ParameterView.Empty);
    }

    protected override FieldIdentifier[] CreateFieldIdentifiers()
    {
        return new[] { FieldIdentifier.Create(ValueExpression) };
    }

    #endregion

    #region Auto Properties

    /// <summary>
    /// Prefixes "disabled" when the disabled attribute is true. Disabled with class "wide" gives
    /// "disabled wide". Not disabled with "wide" gives " wide". A missing or non-string class
    /// leaves just "disabled" or an empty string.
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
    /// Always empty with UseEditForm off; otherwise it reads the EditContext's validation classes
    /// for the captured field.
    /// </summary>
    private string FieldIdentifierCssClass => UseEditForm ? EditContext.FieldCssClass(FieldIdentifier) : string.Empty;

    /// <summary>
    /// Only a boxed bool true counts, so a string attribute such as "true" leaves this false.
    /// </summary>
    private bool Disabled => AdditionalAttributes is not null &&
                             AdditionalAttributes.TryGetValue("disabled", out var attr) &&
                             attr is bool disabled &&
                             disabled;

    /// <summary>
    /// Returns the unmatched "autocomplete" attribute only when it is a string, otherwise an empty
    /// string.
    /// </summary>
    private string AutoComplete
    {
        get
        {
            if (AdditionalAttributes is null || !AdditionalAttributes.TryGetValue("autocomplete", out var cssClass))
            {
                return string.Empty;
            }

            if (cssClass is not string cssClassStr)
            {
                return string.Empty;
            }

            return cssClassStr;
        }
    }

    /// <summary>
    /// Setting "b" over "a" stores it through Value, which raises OnChangeCallBack. It then invokes
    /// ValueChanged with "b" and notifies the EditContext, a step skipped when none was captured.
    /// Setting "b" again returns at the first check.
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


    #region Events

    private async Task OnInput(ChangeEventArgs changeEventArgs)
    {
        if (OnInputCallBack.HasDelegate)
        {
            await OnInputCallBack.InvokeAsync(changeEventArgs);
        }
    }
    #endregion


    #region Event Handlers

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        // Registration happens only on the first render and only with AcceptedChars set; if the
        // runtime is not an IJSInProcessRuntime the cast yields null and no call is made.
        if (firstRender)
        {
            if (AcceptedChars is not null)
            {
                (JSRuntime as IJSInProcessRuntime)?.InvokeVoid("registerInput", ElementReference, AcceptedChars);
            }
        }
    }
    #endregion

    #region Methods

    protected override void Dispose(bool disposing)
    {
        // The base is disposed first; the unregister call then runs only on the first disposal
        // with disposing true.
        base.Dispose(disposing);

        if (!_disposedValue)
        {
            if (disposing)
            {
                (JSRuntime as IJSInProcessRuntime)?.InvokeVoid("unregisterInput", ElementReference);
            }


            _disposedValue = true;
        }
    }
    #endregion
}
