/*
 * Renders a tooltip as a div classed by the action and position parameters, holding one span with
 * TooltipContent.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Discovery.Client.Components.Tooltip
{
    public class DiscoveryInputTooltip : ComponentBase
    {
        [Parameter]
        public string TooltipContent { get; set; }

        [Parameter]
        public string CssClassTooltipPosition { get; set; }

        [Parameter]
        public string CssClassTooltipOnAction { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", CssClassTooltipOnAction + " " + CssClassTooltipPosition);
            builder.OpenElement(2, "span");
            // The MarkupString cast inserts the content as raw HTML instead of encoded text.
            builder.AddContent(3, (MarkupString)TooltipContent);
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
