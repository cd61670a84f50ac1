/*
 * Shows a list of items inside a Collapsible, either as a flat bullet list or grouped under bold
 * group names. BuildRenderTree forwards the header options to Collapsible and passes BuildItems as
 * its child content. The items therefore render inside the collapsible body and are hidden
 * together with it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Discovery.BusinessLogic.Models;

namespace Discovery.Client.Components
{
    public class CollapsibleList : ComponentBase
    {
        [Parameter]
        public List<CollapsibleListItem> CollapsibleListItems { get; set; }
        [Parameter]
        public bool GroupByGroupName { get; set; }
        /// <summary>
        /// header hover active
        /// </summary>
        [Parameter]
        public bool HeaderHoverActive { get; set; }

        /// <summary>
        /// Gets or sets SmallArrowSVG.
        /// </summary>
        [Parameter]
        public bool SmallArrowSVG { get; set; }
        [Parameter]
        public string Header { get; set; }
        /// <summary>
        /// Passed to Collapsible, which keeps only the first value it receives, so changing this
        /// later does not re-collapse the list.
        /// </summary>
        [Parameter]
        public bool Collapsed { get; set; }

        [Parameter]
        public string BtnSizeclass { get; set; }

        [Parameter]
        public string Id { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "collapsibleList");
            builder.OpenComponent<Collapsible>(2);
            builder.AddAttribute(3, "Collapsed", Collapsed);
            builder.AddAttribute(4, "Header", Header);
            builder.AddAttribute(5, "Id", Id);
            // Collapsible declares no BtnSizeclass or SmallArrowSVG parameter, so these two values
            // end up in its AdditionalParameters dictionary.
            builder.AddAttribute(6, "BtnSizeclass", BtnSizeclass);
            builder.AddAttribute(7, "HeaderHoverActive", HeaderHoverActive);
            builder.AddAttribute(8, "SmallArrowSVG", SmallArrowSVG);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)BuildItems);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// CollapsibleListItems must be non-null; an empty list yields an empty ul in either mode.
        /// </summary>
        private void BuildItems(RenderTreeBuilder builder)
        {
            if (!GroupByGroupName)
            {
                builder.OpenElement(10, "ul");
                foreach (var item in CollapsibleListItems)
                {
                    builder.OpenElement(11, "li");
                    builder.AddContent(12, item.Value);
                    builder.CloseElement();
                }
                builder.CloseElement();
                return;
            }

            builder.OpenElement(13, "ul");
            // GroupBy keeps groups in the order each name first appears: items in groups A, B, A
            // give group A with two items, then group B with one.
            foreach (var group in CollapsibleListItems.GroupBy(gb => gb.GroupName))
            {
                builder.OpenElement(14, "li");
                builder.OpenElement(15, "b");
                builder.AddContent(16, group.Key);
                builder.CloseElement();
                // Separator text between each bold group name and its nested list.
                builder.AddMarkupContent(17, " :\n");
                builder.OpenElement(18, "ul");
                foreach (var item in group)
                {
                    builder.OpenElement(19, "li");
                    builder.OpenElement(20, "span");
                    builder.AddContent(21, item.Value);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
