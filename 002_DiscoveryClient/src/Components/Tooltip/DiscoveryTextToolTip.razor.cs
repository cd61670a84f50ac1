/*
 * Renders a "tooltip-wrapper" div holding a span with Text, followed by the wrapped child content.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Discovery.Client.Components.Tooltip
{
    public class DiscoveryTextToolTip : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }
        [Parameter]
        public string Text { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "tooltip-wrapper");
            builder.OpenElement(3, "span");
            // Text is added as a plain string, so it is HTML-encoded, unlike the MarkupString
            // content of the other tooltips.
            builder.AddContent(5, Text);
            builder.CloseElement();
            builder.AddMarkupContent(6, "\n    ");
            builder.AddContent(7, ChildContent);
            builder.CloseElement();
        }
    }
}
