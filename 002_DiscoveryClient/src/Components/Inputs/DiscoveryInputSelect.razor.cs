/*
 * Renders a custom dropdown: a focusable div shows the text of the selected entry, and a list of
 * options built from Data sits beneath it, hidden until the control gets focus. On focus, the list
 * is shown and a .NET reference is handed to the script function onInputSelectFocused, so script
 * can call OnDataListEnterKey back. An option is chosen by mouse-down, a change event or that
 * callback, and each path sets CurrentValue. CurrentValue raises ValueChanged and OnChange and
 * notifies the EditContext, and the chooser then asks script to blur the control, which hides the
 * list. The component registers with script by its generated id after the first render and
 * unregisters in Dispose.
 */
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System.Linq.Expressions;

namespace Discovery.Client.Components.Inputs;

public class DiscoveryInputSelect : ComponentBase, IDisposable
{
    [Inject] private IJSRuntime JSRuntime { get; set; }

    [CascadingParameter] private EditContext CascadedEditContext { get; set; }

    /// <summary>
    /// Captures unmatched attributes. "class", "focusClass" and "placeholder" are read by the
    /// properties below, and the first two are stripped before the rest are spread onto the inner
    /// div.
    /// </summary>
    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object> AdditionalAttributes
    {
        get => _additionalAttributes;
        set => _additionalAttributes = value;
    }

    /// <summary>
    /// Kept as a field so SetParametersAsync can pass it by ref to DiscoveryInputHelper, which may
    /// replace or alter it.
    /// </summary>
    private Dictionary<string, object> _additionalAttributes;
    /// <summary>
    /// True from focus until blur; it drives both the "hidden" class on the list and whether
    /// focusClass is applied.
    /// </summary>
    private bool _displayDatalist = false;
    /// <summary>
    /// Created on the first render, passed to script on every focus, and released in Dispose.
    /// </summary>
    private DotNetObjectReference<DiscoveryInputSelect> _objRef;
    /// <summary>
    /// Counts mouse-ups since the last focus, and OnFocus resets it to zero.
    /// </summary>
    private int _clickCount = 0;

    [Parameter]
    public string Value { get; set; }

    [Parameter]
    public EventCallback<string> ValueChanged { get; set; }

    [Parameter]
    public Expression<Func<string>> ValueExpression { get; set; }

    [Parameter]
    public RenderFragment ArrowTemplate { get; set; }

    /// <summary>
    /// Each key is the stored value and each value is the display text. Enumeration order fixes the
    /// option indexes used by the hover handlers and OnDataListEnterKey.
    /// </summary>
    [Parameter]
    public IReadOnlyDictionary<string, string> Data { get; set; }

    [Parameter]
    public Func<KeyValuePair<string, string>, string> Format { get; set; }


    [Parameter]
    public EventCallback<ChangeEventArgs> OnChange { get; set; }

    [Parameter]
    public bool SkipCssOverflow { get; set; } = false;


    public ElementReference ElementReference { get; private set; }

    /// <summary>
    /// A new id per instance, used as the element id and the data attributes so script can find
    /// this component's elements.
    /// </summary>
    private readonly string _id = Guid.NewGuid().ToString();

    private EditContext EditContext { get; set; }
    private FieldIdentifier FieldIdentifier { get; set; }

    /// <summary>
    /// Builds a new dictionary on each read. For example, {class="a", focusClass="b",
    /// placeholder="p"} yields {placeholder="p"}.
    /// </summary>
    private IReadOnlyDictionary<string, object> InnerAdditionalAttributes
    {
        get
        {
            if (AdditionalAttributes == null)
            {
                return null;
            }

            return AdditionalAttributes.Where(w => w.Key != "class").Where(w => w.Key != "focusClass")
                                       .ToDictionary(k => k.Key, v => v.Value);
        }
    }

    /// <summary>
    /// Accepts a plain string or a LocalizedString; any other type, or no entry, gives an empty
    /// string.
    /// </summary>
    private string Placeholder
    {
        get
        {
            if (AdditionalAttributes == null || !AdditionalAttributes.TryGetValue("placeholder", out var value))
            {
                return string.Empty;
            }

            if (value is string valueStr)
            {
                return valueStr;
            }
            else if (value is LocalizedString localizedString)
            {
                return localizedString.Value;
            }
            else
            {
                return string.Empty;
            }
        }
    }
    /// <summary>
    /// The focusClass value applies only while the list is displayed.
    /// </summary>
    private string FocusCssClass
    {
        get
        {
            if (AdditionalAttributes != null &&
                AdditionalAttributes.TryGetValue("focusClass", out var value) &&
                value is string valueStr)
            {
                return _displayDatalist ? valueStr : string.Empty;
            }
            return string.Empty;
        }
    }
    /// <summary>
    /// Validation classes come first: field classes "modified valid" plus class "w-100" give
    /// "modified valid w-100".
    /// </summary>
    private string CssClass
    {
        get
        {
            if (AdditionalAttributes != null
                && AdditionalAttributes.TryGetValue("class", out var value)
                && value is string valueStr)
            {
                return FieldCssClass + " " + valueStr;
            }
            return FieldCssClass;
        }
    }
    private string FieldCssClass => EditContext?.FieldCssClass(FieldIdentifier) ?? string.Empty;

    private string DisplayDataListClass => _displayDatalist ? string.Empty : "hidden";

    private string SkipCssOverflowClass => SkipCssOverflow ? "fixed" : "absolute";

    /// <summary>
    /// Setting an equal value does nothing. Otherwise Value is updated before ValueChanged and
    /// OnChange run, and the EditContext is notified last.
    /// </summary>
    private string CurrentValue
    {
        get => Value ?? string.Empty;
        set
        {
            if (!EqualityComparer<string>.Default.Equals(value, Value))
            {
                Value = value;
                if (ValueChanged.HasDelegate)
                {
                    ValueChanged.InvokeAsync(Value);
                }
                if (OnChange.HasDelegate)
                {
                    OnChange.InvokeAsync(new ChangeEventArgs { Value = Value });
                }
                if (EditContext != null)
                {
                    EditContext.NotifyFieldChanged(FieldIdentifier);
                }
            }
        }
    }

    /// <summary>
    /// A non-empty Value that is missing from Data shows empty text, not the placeholder. With Data
    /// {"fr":"French"}, "fr" shows "French", "de" shows "", and null shows the placeholder.
    /// </summary>
    private string DisplayedContent
    {
        get
        {
            if (!string.IsNullOrEmpty(Value))
            {
                var value = Data != null && Data.TryGetValue(Value, out var found) ? found : null;
                return value == null ? string.Empty : value;
            }

            return Placeholder;
        }
    }

    private string EmptyContentCssClass => string.IsNullOrEmpty(Value) ? "empty" : string.Empty;

    /// <summary>
    /// Parameters are assigned here, and the base receives an empty ParameterView so it does not
    /// assign them again but still runs the lifecycle and render.
    /// </summary>
    public override Task SetParametersAsync(ParameterView parameters)
    {
        parameters.SetParameterProperties(this);

        // The cascaded EditContext is adopted only once. Without one, the component still works
        // but adds no field CSS classes and sends no field notifications.
        if (EditContext is null)
        {
            if (CascadedEditContext is not null)
            {
                if (ValueExpression == null)
                {
                    throw new InvalidOperationException($"{GetType()} requires a key for the 'ValueExpression' " +
                        $"parameter. Normally this is provided automatically when using 'bind-Value'.");
                }
                EditContext = CascadedEditContext;
                FieldIdentifier = FieldIdentifier.Create(ValueExpression);
            }
        }
        else if (CascadedEditContext is not null && CascadedEditContext != EditContext)
        {
            // Once an EditContext is adopted, a different cascaded one is rejected.
            throw new InvalidOperationException($"{GetType()} does not support changing the " +
                $"{nameof(Microsoft.AspNetCore.Components.Forms.EditContext)} dynamically.");
        }

        if (EditContext != null)
        {
            // Runs on every parameter update, so the attributes can change with the field's
            // validation state.
            DiscoveryInputHelper.SetAdditionalAttributesIfValidationFailed(EditContext, FieldIdentifier, ref _additionalAttributes);
        }

        return base.SetParametersAsync(ParameterView.Empty);
    }

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        // Registration waits for the first render, because only then do elements carrying _id
        // exist in the DOM.
        if (firstRender)
        {
            _objRef = DotNetObjectReference.Create(this);
            (JSRuntime as IJSInProcessRuntime).InvokeVoid("registerSelectInput", _id);
        }
    }

    /// <summary>
    /// Passes the hovered option's index, in Data order, to script.
    /// </summary>
    private void OnMouseEnterItem(int index)
    {
        (JSRuntime as IJSInProcessRuntime).InvokeVoid("onInputWithDataListMouseEnterItem", index);
    }

    private void OnMouseLeaveItem(int index)
    {
        (JSRuntime as IJSInProcessRuntime).InvokeVoid("onInputWithDataListMouseLeaveItem", index);
    }

    private string FormatDataValue(KeyValuePair<string, string> value)
    {
        if (Format != null)
        {
            return Format(value);
        }

        return value.Value;
    }

    /// <summary>
    /// Shared by the option mouse-down and the change event. Blurring raises OnBlur, which hides
    /// the list.
    /// </summary>
    private void UpdateInputValue(string key)
    {
        CurrentValue = key;
        (JSRuntime as IJSInProcessRuntime).InvokeVoid("blurInput", _id);
    }

    private void HideDatalist()
    {
        _displayDatalist = false;
        StateHasChanged();
    }

    /// <summary>
    /// Resetting the count means the mouse-up of the click that gave focus does not blur, while a
    /// later click on the open control closes it.
    /// </summary>
    private void OnFocus(FocusEventArgs a)
    {
        _clickCount = 0;
        _displayDatalist = true;
        (JSRuntime as IJSInProcessRuntime).InvokeVoid("onInputSelectFocused", _objRef, _id, SkipCssOverflow);
        StateHasChanged();
    }

    /// <summary>
    /// Script is only told about the blur when SkipCssOverflow is set, matching the flag passed to
    /// onInputSelectFocused.
    /// </summary>
    private void OnBlur(FocusEventArgs a)
    {
        _displayDatalist = false;
        HideDatalist();
        if (SkipCssOverflow)
        {
            (JSRuntime as IJSInProcessRuntime).InvokeVoid("onInputSelectBlured");
        }
    }

    /// <summary>
    /// Example: a click that focuses the control leaves the count at 0 on mouse-up, so nothing
    /// happens and the count becomes 1; the next click blurs.
    /// </summary>
    private void OnMouseUp(MouseEventArgs a)
    {
        if (_clickCount != 0)
        {
            (JSRuntime as IJSInProcessRuntime).InvokeVoid("blurInput", _id);
        }

        _clickCount++;
    }



    /// <summary>
    /// Called from script with an index in Data's enumeration order, the same order the render loop
    /// uses. Indexes outside 0..Count-1 are ignored.
    /// </summary>
    [JSInvokable]
    public void OnDataListEnterKey(int dataListItemIndex)
    {
        if (dataListItemIndex < 0 || dataListItemIndex >= Data.Count)
        {
            return;
        }

        var dataElement = Data.ElementAt(dataListItemIndex);
        CurrentValue = dataElement.Key;
        (JSRuntime as IJSInProcessRuntime).InvokeVoid("blurInput", _id);
    }


    #region IDispose

    private bool _disposedValue;

    /// <summary>
    /// _disposedValue makes repeated Dispose calls do nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                _objRef?.Dispose();
                (JSRuntime as IJSInProcessRuntime).InvokeVoid("unregisterSelectInput", _id);
            }

            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        // Ne changez pas ce code. Placez le code de nettoyage dans la méthode 'Dispose(bool disposing)'
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
    #endregion

    /// <summary>
    /// The render tree is built by hand with fixed sequence numbers, so a given element keeps the
    /// same number across renders for diffing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "discovery-input-select-ctn");

        builder.OpenElement(2, "div");
        builder.AddMultipleAttributes(3, InnerAdditionalAttributes);
        builder.AddAttribute(4, "class", "discovery-input-select " + CssClass + " " + FocusCssClass);
        builder.AddAttribute(5, "id", _id);
        builder.AddAttribute(6, "data-selectinput", _id);
        builder.AddAttribute(7, "tabindex", "0");
        builder.AddAttribute(8, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, OnFocus));
        builder.AddAttribute(9, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, OnBlur));
        builder.AddAttribute(10, "onmouseup", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseUp));
        // The change event's value is taken as the new key and goes through the same path as a
        // mouse choice.
        builder.AddAttribute(11, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, args => UpdateInputValue(args.Value.ToString())));
        builder.AddElementReferenceCapture(12, value => ElementReference = value);

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "discovery-input-select-content " + EmptyContentCssClass);
        builder.AddContent(15, DisplayedContent);
        builder.CloseElement();

        builder.AddMarkupContent(16, "\n        ");

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "discovery-input-select-arrow");
        if (ArrowTemplate != null)
        {
            builder.AddContent(19, ArrowTemplate);
        }
        else
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "cta-3 btn-round s");
            builder.AddContent(22, IconsManager.GetSvg(Icons.ChevronDown));
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();

        builder.AddMarkupContent(23, "\n    ");

        builder.OpenElement(24, "div");
        // The list is positioned "fixed" when SkipCssOverflow is set, otherwise "absolute".
        builder.AddAttribute(25, "class", DisplayDataListClass + " " + SkipCssOverflowClass + " datalist");
        builder.AddAttribute(26, "data-selectinputdatalist", _id);
        if (Data != null)
        {
            var index = 0;
            foreach (var item in Data)
            {
                // Copied per iteration so each hover lambda captures its own index rather than the
                // shared counter.
                var itemIndex = index;
                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "option");
                // Mouse-down fires before the control loses focus, so the choice is made before
                // OnBlur hides the list.
                builder.AddAttribute(29, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, _ => UpdateInputValue(item.Key)));
                builder.AddAttribute(30, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, _ => OnMouseEnterItem(itemIndex)));
                builder.AddAttribute(31, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, _ => OnMouseLeaveItem(itemIndex)));
                builder.AddContent(32, FormatDataValue(item));
                builder.CloseElement();
                index++;
            }
        }
        builder.CloseElement();

        builder.CloseElement();
    }
}
