/*
 * Renders the "access not authorized" page, routed at "/mon-compte/acces-non-autorise". It uses
 * the same full-page layout as the not-found page but a different background image. The render
 * captures _container and _backgroundImage. After that capture, RegisterJsComponent passes
 * _container and a .NET object reference to registerFullPageComponent in JavaScript.
 */
using Privivan.Blazor.Components;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Spacers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;
using System.Threading.Tasks;
using Microsoft.Extensions.Localization;
using HeadTitle = Microsoft.AspNetCore.Components.Web.Extensions.Head.Title;

namespace Discovery.Client.Shared
{
    [Route("/mon-compte/acces-non-autorise")]
    public class Unauthorized:FullPageBase
    {
        /// <summary>
        /// Url returns PageUrls.Unauthorized, a value separate from the Route attribute literal
        /// above. Changing one does not update the other.
        /// </summary>
        public override Task<string> Url => Task.FromResult(PageUrls.Unauthorized);
        public override Task<string> Title => Task.FromResult(Loc["BreadcrumbTitle"].Value);

        /// <summary>
        /// Outside an in-process runtime, the cast gives null and the JavaScript call is skipped
        /// without an error.
        /// </summary>
        protected override void RegisterJsComponent()
        {
            var dotNetObjectRef = DotNetObjectReference.Create(this);
            (JSRuntime as IJSInProcessRuntime)?.InvokeVoid("registerFullPageComponent", dotNetObjectRef, _container);
        }

        /// <summary>
        /// The layout and sequence numbers match the not-found page. Only the image source differs,
        /// and the text keys are resolved against this component's own localizer.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<HeadTitle>(0);
            builder.AddAttribute(1, "Value", (string)Loc["TitlePage"]);
            builder.CloseComponent();
            builder.AddMarkupContent(2, "\n\n");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "page-full");
            // _container stays a default ElementReference until the first render is applied.
            builder.AddElementReferenceCapture(5, reference => _container = reference);

            builder.OpenElement(6, "img");
            builder.AddAttribute(7, "src", "/images/unauthorized.jpeg");
            builder.AddAttribute(8, "class", "full-bg-img");
            builder.AddAttribute(9, "width", _backgroundImageWith);
            builder.AddAttribute(10, "height", _backgroundImageHeight);
            builder.AddAttribute(11, "style", _backgroundImageStyle);
            // _backgroundImage holds the rendered img element so that inherited code can work with
            // it after the render.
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
            // The link points to the site root, and NavLink renders it as an anchor that carries
            // the two CSS classes.
            builder.AddAttribute(32, "href", "/");
            // The button label comes from "ButtonText" and is written through the nested builder
            // passed in as content.
            builder.AddAttribute(33, "ChildContent", (RenderFragment)(content => content.AddContent(34, (string)Loc["ButtonText"])));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
