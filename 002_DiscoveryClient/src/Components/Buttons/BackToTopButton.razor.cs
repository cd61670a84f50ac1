/*
 * Renders a floating round button with an upward-arrow icon and links it to page scripts. After
 * the first render it hands the captured element to the script function RegisterBackToTopButton.
 * On click it calls ScrollToTop and then raises Clicked. Both script calls use the synchronous
 * in-process runtime, so the injected IJSRuntime must implement IJSInProcessRuntime.
 */
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Discovery.Client.Components.Buttons;

public class BackToTopButton : ComponentBase
{
    [Parameter] public bool IsWhite { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object> AdditionalParameters { get; set; }

    [Inject] private IJSRuntime JSRuntime { get; set; }

    public ElementReference BackToTopReference { get; set; }

    public event Func<BackToTopButton, Task> Clicked;

    /// <summary>
    /// The white variant only swaps the cta class for cta-2.
    /// </summary>
    private string CtaClass => IsWhite ? "cta-2" : "cta";

    /// <summary>
    /// Only the "class" entry of the captured attributes is read. A missing entry or a non-string
    /// value gives an empty string. For example, IsWhite true plus class="x" renders "btn-round cta
    /// l floating-on-top cta-2 x".
    /// </summary>
    private string CssClass
    {
        get
        {
            if (AdditionalParameters is not null
                && AdditionalParameters.TryGetValue("class", out var cls))
            {
                return cls as string ?? string.Empty;
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Registration happens here rather than while rendering because the element reference is only
    /// filled once the render tree has been applied.
    /// </summary>
    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        if (firstRender)
        {
            (JSRuntime as IJSInProcessRuntime).InvokeVoid("RegisterBackToTopButton", BackToTopReference);
        }
    }

    public void OnClicked()
    {
        (JSRuntime as IJSInProcessRuntime).InvokeVoid("ScrollToTop");
        // The returned task is discarded, so the click path does not wait for handlers.
        _ = Clicked?.Invoke(this);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "id", "button_on_top");
        builder.AddAttribute(2, "class", "btn-round cta l floating-on-top " + CtaClass + " " + CssClass);
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClicked));
        builder.AddElementReferenceCapture(4, value => BackToTopReference = value);
        builder.OpenElement(5, "span");
        builder.AddAttribute(6, "class", "material-icons");
        builder.AddContent(7, IconsManager.GetSvg(Icons.ArrowUpward));
        builder.CloseElement();
        builder.CloseElement();
    }
}
