/*
 * Renders a full-screen "not found" page inside a Blazor component built on FullPageBase.
 * BuildRenderTree lays out a background image, a cover layer and localized text with a link back
 * to "/". It captures element references into the inherited fields _container and
 * _backgroundImage. RegisterJsComponent later hands _container and a .NET reference to the
 * JavaScript function registerFullPageComponent, so it only passes a real element once a render
 * has run.
 */
using Privivan.Blazor.Components;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Spacers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Localization;
using HeadTitle = Microsoft.AspNetCore.Components.Web.Extensions.Head.Title;

namespace Discovery.Client.Shared
{
    /// <summary>
    /// No Route attribute is declared here, so this component is not reached by URL through its own
    /// routing.
    /// </summary>
    public class Page404 : FullPageBase
    {
        public override Task<string> Url => Task.FromResult(PageUrls.NotFound);
        /// <summary>
        /// The breadcrumb label reads the "BreadcrumbTitle" key, which is separate from the
        /// "TitlePage" key used for the head title.
        /// </summary>
        public override Task<string> Title => Task.FromResult(Loc["BreadcrumbTitle"].Value);

        /// <summary>
        /// The cast fails outside an in-process JS runtime, and then the null-conditional call
        /// skips registration with no error. A new DotNetObjectReference is created on every call.
        /// </summary>
        protected override void RegisterJsComponent()
        {
            var dotNetObjectRef = DotNetObjectReference.Create(this);
            (JSRuntime as IJSInProcessRuntime)?.InvokeVoid("registerFullPageComponent", dotNetObjectRef, _container);
        }

        protected async Task SetupBreadcrumb()
        {
            // The page itself is passed as the breadcrumb entry, using its Url and Title
            // overrides.
            await NavigationService.PushBreadcrumbPage(this, true);
        }

        /// <summary>
        /// The sequence numbers are fixed literals that rise through the method, which lets
        /// Blazor's diffing match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<HeadTitle>(0);
            builder.AddAttribute(1, "Value", (string)Loc["TitlePage"]);
            builder.CloseComponent();
            builder.AddMarkupContent(2, "\n\n");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "page-full");
            // The element reference is assigned after the render is applied, so _container holds
            // no element during the first render.
            builder.AddElementReferenceCapture(5, reference => _container = reference);

            builder.OpenElement(6, "img");
            builder.AddAttribute(7, "src", "/images/404.jpg");
            builder.AddAttribute(8, "class", "full-bg-img");
            // The size and style come from inherited fields, so the base class controls how the
            // image is fitted.
            builder.AddAttribute(9, "width", _backgroundImageWith);
            builder.AddAttribute(10, "height", _backgroundImageHeight);
            builder.AddAttribute(11, "style", _backgroundImageStyle);
            builder.AddElementReferenceCapture(12, reference => _backgroundImage = reference);
            builder.CloseElement();

            builder.AddMarkupContent(13, "\n    <div class=\"full-bg-img-cover\"></div>\n    ");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "page-full-content");

            builder.OpenElement(16, "h1");
            builder.AddContent(17, (string)Loc["Title"]);
            builder.CloseElement();
            builder.AddMarkupContent(18, "\n        ");

            builder.OpenElement(19, "p");
            builder.OpenElement(20, "b");
            builder.AddContent(21, (string)Loc["Text1"]);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(22, "\n        ");

            builder.OpenElement(23, "p");
            builder.AddContent(24, (string)Loc["Text2"]);
            builder.CloseElement();
            builder.AddMarkupContent(25, "\n        ");

            builder.OpenComponent<Spacer6>(26);
            builder.AddAttribute(27, "Vertical", true);
            builder.CloseComponent();
            builder.AddMarkupContent(28, "\n        ");

            builder.OpenElement(29, "div");
            builder.OpenComponent<NavLink>(30);
            builder.AddAttribute(31, "class", "cta-2 btn-2");
            builder.AddAttribute(32, "href", "/");
            // The nested RenderFragment has its own sequence space, so 34 there does not clash
            // with the outer numbers.
            builder.AddAttribute(33, "ChildContent", (RenderFragment)(content => content.AddContent(34, (string)Loc["ButtonText"])));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
