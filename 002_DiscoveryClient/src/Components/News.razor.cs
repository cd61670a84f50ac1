/*
 * Renders one news card from its view model. The first line shows the category and publication
 * date separated by a bar, followed by the title and short content. Last comes one link per entry
 * in ViewModel.Links, each opening in a new tab with a fixed French label and an external-link
 * icon.
 */
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace Discovery.Client.Components
{
    /// <summary>
    /// Component for news.
    /// </summary>
    public class News : ZalnoMex.Blazor.MVVM.ViewBase<ViewModels.ViewModel.INewsViewModel, BusinessLogic.Models.NewsModel>
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "news");

            builder.OpenElement(2, "div");
            builder.OpenElement(3, "span");
            // Strings given to AddContent are HTML-encoded, unlike the literal markup blocks added
            // with AddMarkupContent.
            builder.AddContent(4, ViewModel.Category);
            builder.CloseElement();
            builder.AddMarkupContent(6, "<span>|</span>");
            builder.OpenElement(7, "span");
            builder.AddContent(8, ViewModel.PublicationDateDisplay);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.OpenElement(11, "div");
            builder.AddContent(12, ViewModel.Title);
            builder.CloseElement();
            builder.OpenElement(14, "div");
            builder.AddContent(15, ViewModel.ShortContent);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(17, "div");
            // Links must be non-null; an empty collection leaves an empty div.
            foreach (var newsLink in ViewModel.Links)
            {
                builder.OpenComponent<NavLink>(18);
                // NavLinkMatch.All applies the active class only when the current URL equals the
                // whole href, not when it merely starts with it.
                builder.AddAttribute(19, "Match", NavLinkMatch.All);
                builder.AddAttribute(20, "href", newsLink.Link);
                // NavLink has no target parameter, so target passes through as an attribute on the
                // rendered anchor.
                builder.AddAttribute(21, "target", "_blank");
                builder.AddAttribute(22, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(23, "span");
                    content.AddMarkupContent(24, "<span>Lire l'article</span>");
                    content.AddContent(25, IconsManager.GetSvg(Icons.EXTERNAL_LINK));
                    content.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
