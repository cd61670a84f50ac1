/*
 * Draws the page loading area with a Loader inside. It has no parameters or state, so every render
 * is identical.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Discovery.Client.Shared
{
    /// <summary>
    /// Shown while the sign-in state is being checked.
    /// </summary>
    public class AuthorizingView : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Fixed sequence numbers let the diff match these frames from one render to the next.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page-loading-area");
            builder.OpenComponent<Loader>(2);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
