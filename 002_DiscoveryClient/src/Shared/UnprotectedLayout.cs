using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Discovery.Client.Shared
{
    /// <summary>
    /// Layout of the pages shown without sign-in (the sign-in callbacks): the page alone, without
    /// menus.
    /// </summary>
    public class UnprotectedLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "unprotected-page");
            builder.AddContent(2, Body);
            builder.CloseElement();
        }
    }
}
