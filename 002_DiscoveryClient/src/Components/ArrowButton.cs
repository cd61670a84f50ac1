/*
 * Renders a span whose classes reflect IsOpen and IsClicked, around an IconComponent that gets the
 * icon, its style, its size and the two hover and active switches unchanged.
 */
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Discovery.Client.Components
{
    /// <summary>
    /// The arrow of a Collapsible header: an icon that turns when the section is open.
    /// </summary>
    public class ArrowButton : ComponentBase
    {
        [Parameter]
        public bool IsOpen { get; set; }

        [Parameter]
        public IconStyle ArrowButtonStyle { get; set; }

        [Parameter]
        public IconSize IconSize { get; set; }

        [Parameter]
        public Icons Icon { get; set; }

        [Parameter]
        public bool DisabledAtiveStyle { get; set; }

        [Parameter]
        public bool DisabledHoverStyle { get; set; }

        [Parameter]
        public bool IsClicked { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "span");
            // The classes add up: open and clicked together give arrow-button open clicked, and
            // neither gives arrow-button alone.
            builder.AddAttribute(1, "class", $"arrow-button{(IsOpen ? " open" : string.Empty)}{(IsClicked ? " clicked" : string.Empty)}");
            builder.OpenComponent<IconComponent>(2);
            // These attribute names must match IconComponent's parameter names, DisabledAtiveStyle
            // spelled as it is, or Blazor throws on an unknown parameter when rendering.
            builder.AddAttribute(3, "Icon", Icon);
            builder.AddAttribute(4, "IconStyle", ArrowButtonStyle);
            builder.AddAttribute(5, "Size", IconSize);
            builder.AddAttribute(6, "DisabledAtiveStyle", DisabledAtiveStyle);
            builder.AddAttribute(7, "DisabledHoverStyle", DisabledHoverStyle);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
