/*
 * Builds the application's root render tree in code: a StoreInitializer component first, then a
 * CascadingAuthenticationState whose child content is the Router. The router finds routable
 * components in the Program assembly. A matched route renders through AuthorizeRouteView with
 * MainLayout as the default layout, showing a loader while authorization is pending and the
 * Unauthorized component when access is refused. An unmatched URL renders Page404 inside
 * MainLayout. Each piece is a separate method handed on as a RenderFragment delegate.
 */
using Discovery.Client.Shared;
using Fluxor.Blazor.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Localization;

namespace Discovery.Client
{
    public class App : ComponentBase
    {
        [Inject]
        private IStringLocalizer<AuthorizingView> Loc { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // StoreInitializer is a sibling placed ahead of the authentication wrapper, not part
            // of the routed content.
            builder.OpenComponent<StoreInitializer>(0);
            builder.CloseComponent();
            builder.AddMarkupContent(1, "\n\n");
            builder.OpenComponent<CascadingAuthenticationState>(2);
            // Passing the router as child content puts every routed page under the cascaded
            // authentication state.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderRouter);
            builder.CloseComponent();
        }

        private void RenderRouter(RenderTreeBuilder builder)
        {
            // Sequence numbers run on across the helper methods without repeats and must stay
            // constant, since render diffing matches frames by them.
            builder.OpenComponent<Router>(4);
            builder.AddAttribute(5, "AppAssembly", typeof(Program).Assembly);
            builder.AddAttribute(6, "Found", (RenderFragment<RouteData>)RenderFound);
            builder.AddAttribute(16, "NotFound", (RenderFragment)RenderNotFound);
            builder.CloseComponent();
        }

        /// <summary>
        /// Each route match gets a new fragment that captures its routeData in the closure.
        /// </summary>
        private RenderFragment RenderFound(RouteData routeData) => builder =>
        {
            builder.OpenComponent<AuthorizeRouteView>(7);
            builder.AddAttribute(8, "RouteData", routeData);
            builder.AddAttribute(9, "DefaultLayout", typeof(MainLayout));
            builder.AddAttribute(10, "Authorizing", (RenderFragment)RenderAuthorizing);
            builder.AddAttribute(14, "NotAuthorized", (RenderFragment<AuthenticationState>)RenderNotAuthorized);
            builder.CloseComponent();
        };

        private void RenderAuthorizing(RenderTreeBuilder builder)
        {
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "page-loading-area");
            builder.OpenComponent<Loader>(13);
            builder.CloseComponent();
            builder.CloseElement();
        }

        private RenderFragment RenderNotAuthorized(AuthenticationState context) => builder =>
        {
            builder.OpenComponent<Unauthorized>(15);
            builder.CloseComponent();
        };

        private void RenderNotFound(RenderTreeBuilder builder)
        {
            // LayoutView applies MainLayout here by hand because no routed page supplies a layout
            // for an unknown URL.
            builder.OpenComponent<LayoutView>(17);
            builder.AddAttribute(18, "Layout", typeof(MainLayout));
            builder.AddAttribute(19, "ChildContent", (RenderFragment)RenderPage404);
            builder.CloseComponent();
        }

        private void RenderPage404(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Page404>(20);
            builder.CloseComponent();
        }
    }
}
