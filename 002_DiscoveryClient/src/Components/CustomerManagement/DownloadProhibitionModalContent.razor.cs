/*
 * Renders a localized explanation followed by a collapsible section, closed by default, that lists
 * each name in BlockupdateClients as a bullet item. The header and list are drawn by separate
 * fragment methods passed to the Collapsible component.
 */
using System.Collections.Generic;
using Privivan.Blazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Components.CustomerManagement
{
    public partial class DownloadProhibitionModalContent : ComponentBase
    {
        [Inject] private IStringLocalizer<DownloadProhibitionModalContent> Loc { get; set; } = default!;

        private const string CssScope = "b-wyxrkxv2xh";

        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        [Parameter] public List<string> BlockupdateClients { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, CssScope);
            // The localized string is wrapped in MarkupString, so any HTML it contains is rendered
            // as markup instead of escaped text.
            builder.AddContent(2, new MarkupString(Loc["SoftwareDownloadProhibitionModalText"]));
            builder.CloseElement();
            builder.AddMarkupContent(3, "\n\n");
            builder.OpenComponent<Collapsible>(4);
            builder.AddAttribute(5, "Id", "BlockupdateClients");
            builder.AddAttribute(6, "BtnSizeclass", "s");
            builder.AddAttribute(7, "Collapsed", true);
            builder.AddAttribute(8, "Underlined", false);
            builder.AddAttribute(9, "HeaderTemplate", (RenderFragment)BuildHeader);
            // Both fragments continue this method's sequence numbers: the header uses 10 to 12 and
            // the list uses 14 to 20.
            builder.AddAttribute(13, "ChildContent", (RenderFragment)BuildClientList);
            builder.CloseComponent();
        }

        private void BuildHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(10, "b");
            builder.AddAttribute(11, CssScope);
            builder.AddContent(12, Loc["SoftwareDownloadProhibitionList"].Value);
            builder.CloseElement();
        }

        private void BuildClientList(RenderTreeBuilder builder)
        {
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, CssScope);
            builder.OpenElement(16, "ul");
            builder.AddAttribute(17, CssScope);
            // Every item reuses sequence numbers 18 to 20 and has no key, so list items are
            // matched by position when the list changes.
            foreach (var client in BlockupdateClients)
            {
                builder.OpenElement(18, "li");
                builder.AddAttribute(19, CssScope);
                builder.AddContent(20, client);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
