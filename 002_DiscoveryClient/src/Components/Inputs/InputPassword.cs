/*
 * Provides a password text box that plugs into form binding through InputBase. Typed text flows
 * back through the change binder, and on blur it is also read straight from the DOM through
 * JavaScript. ShowText and HideText switch the element's type between text and password through
 * the same interop, using the captured InputRef.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Discovery.Client.Components.Inputs;

public class InputPassword : InputBase<string>
{
    [Inject] private IJSRuntime JSRuntime { get; set; }

    [Parameter] public EventCallback Blur { get; set; }

    public ElementReference InputRef { get; private set; }

    /// <summary>
    /// No conversion or validation: any string, including null, is accepted unchanged.
    /// </summary>
    protected override bool TryParseValueFromString(string str, out string strOut, out string validationMessage)
    {
        strOut = str;
        validationMessage = null;
        return true;
    }

    /// <summary>
    /// Needs an in-process JS runtime; otherwise the cast gives null and the call throws. InputRef
    /// is only valid after the first render.
    /// </summary>
    public void ShowText()
    {
        (JSRuntime as IJSInProcessRuntime).InvokeVoid("changeInputType", InputRef, "text");
    }

    public void HideText()
    {
        (JSRuntime as IJSInProcessRuntime).InvokeVoid("changeInputType", InputRef, "password");
    }

    private void OnBlur(FocusEventArgs args)
    {
        // Reads the current DOM value rather than waiting on the change binder, so CurrentValue is
        // up to date before Blur fires.
        var value = (JSRuntime as IJSInProcessRuntime).Invoke<string>("getInputValue", InputRef);
        CurrentValue = value;
        if (Blur.HasDelegate)
            Blur.InvokeAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddAttribute(1, "type", "password");
        builder.AddAttribute(2, "class", CssClass);
        builder.AddMultipleAttributes(3, AdditionalAttributes);
        builder.AddAttribute(4, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, OnBlur));
        builder.AddAttribute(5, "value", BindConverter.FormatValue(CurrentValueAsString));
        builder.AddAttribute(6, "onchange", EventCallback.Factory.CreateBinder(this, newValue => CurrentValueAsString = newValue, CurrentValueAsString));
        // Tells the renderer that onchange updates the value attribute, so its tracked value stays
        // in step with the DOM.
        builder.SetUpdatesAttributeName("value");
        builder.AddElementReferenceCapture(7, reference => InputRef = reference);
        builder.CloseElement();
    }
}
