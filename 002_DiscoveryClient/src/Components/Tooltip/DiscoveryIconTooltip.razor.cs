/*
 * Renders an icon with a hover tooltip. An outer div with the caller's icon class holds a
 * "tooltipIcon" div, and that div contains the tooltip text span followed by the Icon fragment.
 * The position class goes on both the inner div and the span; the content class goes only on the
 * span.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Discovery.Client.Components.Tooltip
{
    public class DiscoveryIconTooltip : ComponentBase
    {
        [Parameter]
        public string TooltipContent { get; set; }

        [Parameter]
        public RenderFragment Icon { get; set; }

        [Parameter]
        public string CssClassTooltipPosition { get; set; }

        [Parameter]
        public string CssClassContent { get; set; }
        [Parameter]
        public string CssClassDivIcon { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", CssClassDivIcon);
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "tooltipIcon " + CssClassTooltipPosition);
            builder.OpenElement(4, "span");
            builder.AddAttribute(5, "class", "tooltipIcon-text " + CssClassTooltipPosition + " " + CssClassContent);
            // Cast to MarkupString, so the text is inserted as raw HTML instead of being encoded.
            builder.AddContent(6, (MarkupString)TooltipContent);
            builder.CloseElement();
            builder.AddMarkupContent(7, "\n        ");
            builder.AddContent(8, Icon);
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
