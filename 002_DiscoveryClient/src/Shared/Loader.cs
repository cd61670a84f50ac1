/*
 * Draws an empty div that the loader classes style, and adds a white class when White is set.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Discovery.Client.Shared
{
    public class Loader : ComponentBase
    {
        [Parameter] public bool White { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", White ? "loader white" : "loader");
            // role=status lets assistive technology announce the loader as a status region.
            builder.AddAttribute(2, "role", "status");
            builder.CloseElement();
        }
    }
}
