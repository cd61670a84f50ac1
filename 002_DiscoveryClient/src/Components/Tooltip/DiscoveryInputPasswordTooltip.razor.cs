/*
 * Renders a password tooltip container whose class joins the action class, the position class and
 * a fixed "password" class. The header and content fragments each get their own div, header first,
 * and each div is emitted only when its fragment is supplied. With neither fragment the container
 * is empty.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Discovery.Client.Components.Tooltip
{
    public class DiscoveryInputPasswordTooltip : ComponentBase
    {
        [Parameter]
        public string CssClassTooltipPosition { get; set; }

        [Parameter]
        public string CssClassTooltipOnAction { get; set; }

        [Parameter]
        public RenderFragment ContentTemplate { get; set; }

        [Parameter]
        public RenderFragment HeaderTemplate { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // A null class parameter concatenates as empty, which leaves extra spaces in the class
            // list.
            builder.AddAttribute(1, "class", CssClassTooltipOnAction + " " + CssClassTooltipPosition + " password");

            if (HeaderTemplate != null)
            {
                builder.OpenElement(2, "div");
                builder.AddContent(3, HeaderTemplate);
                builder.CloseElement();
            }

            if (ContentTemplate != null)
            {
                builder.OpenElement(4, "div");
                builder.AddContent(5, ContentTemplate);
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
