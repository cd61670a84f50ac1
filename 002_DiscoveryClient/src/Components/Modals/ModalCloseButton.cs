using Discovery.BusinessLogic.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Discovery.Client.Components.Modals;

public class ModalCloseButton : ModalButton
{
    /// <summary>
    /// If changed before, no navigation will be done to the previous page.
    /// </summary>
    [Parameter]
    public bool StopNavigation { get; set; }

    /// <summary>
    /// Leaves Callback null; SetParametersAsync fills it from StopNavigation.
    /// </summary>
    [Microsoft.Extensions.DependencyInjection.ActivatorUtilitiesConstructor]
    public ModalCloseButton() : base("close", true, null, "btn-round s cta-3 material-icons close")
    {
    }

    /// <summary>
    /// Uses a true result to allow navigation, so the stored result is the inverse of
    /// stopNavigation.
    /// </summary>
    public ModalCloseButton(bool stopNavigation) : base("close", true, BoolResult(!stopNavigation),
        "btn-round s cta-3 material-icons close")
    {
    }

    public override async Task SetParametersAsync(ParameterView parameters)
    {
        await base.SetParametersAsync(parameters);
        // Only fills a missing callback, so a callback from a constructor or a parameter is kept.
        Callback ??= BoolResult(StopNavigation);
    }

    /// <summary>
    /// Renders a div instead of a button and does not apply AdditionalAttributes.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", CssClass);
        // Built in code (never attached, no parameters set): the modal handles the click, default result.
        Callback ??= BoolResult(StopNavigation);
        builder.AddAttribute(2, "onclick", new EventCallback<MouseEventArgs>(Modal as IHandleEvent ?? this, new Func<Task>(Execute)));
        builder.AddContent(3, Text);
        builder.CloseElement();
    }
}
