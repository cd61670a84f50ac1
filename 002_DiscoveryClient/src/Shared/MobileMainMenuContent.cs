using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Discovery.Client.Shared
{
    /// <summary>
    /// Body of the mobile main menu: the links of the main menu, which size themselves for mobile.
    /// </summary>
    public class MobileMainMenuContent : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<NavMenu>(0);
            builder.CloseComponent();
        }
    }
}
