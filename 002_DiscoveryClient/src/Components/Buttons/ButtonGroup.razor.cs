/*
 * Wraps child content in a div with the button-group class and adds nothing else.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Discovery.Client.Components.Buttons
{
    public class ButtonGroup : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "button-group");
            builder.AddContent(2, ChildContent);
            builder.CloseElement();
        }
    }
}
