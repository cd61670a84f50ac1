/*
 * Renders a news-list container with one News component for each model the view model enumerates,
 * adding an empty div after each item except every third.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components.Rendering;

namespace Discovery.Client.Components
{
    /// <summary>
    /// Component for a list of news.
    /// </summary>
    public class NewsList : ZalnoMex.Blazor.MVVM.ViewBase<ViewModels.ViewModel.INewsListViewModel, BusinessLogic.Models.NewsModel>
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "news-list");
            int column = 1;
            // The view model must be an IEnumerable<NewsModel>, or the cast throws.
            foreach (BusinessLogic.Models.NewsModel model in (IEnumerable<BusinessLogic.Models.NewsModel>)ViewModel)
            {
                builder.OpenComponent<News>(2);
                builder.AddAttribute(3, "Key", model);
                builder.CloseComponent();
                // column runs 1 to 3: items one and two are followed by an empty div, and the
                // third resets it to 1 without one. Four items give News, div, News, div, News,
                // News, div.
                if (column % 3 == 0)
                {
                    column = 1;
                }
                else
                {
                    column++;
                    builder.AddMarkupContent(4, "<div></div>");
                }
            }
            builder.CloseElement();
        }
    }
}
