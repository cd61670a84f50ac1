/*
 * Renders a collapsed, non-underlined collapsible whose header is the localized
 * DeleteBackupsDetails text and whose body lists the given backups grouped by application name.
 * Each group is a list item with the bold application name and a nested app-group list of backup
 * custom names, with a vertical Spacer2 after every backup and every group.
 */
using Discovery.BusinessLogic.Models;
using Discovery.Client.Components.Spacers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Components.OnlineBackups;
public class OnlineBackupListDeleteDetails : ComponentBase
{
    [Inject]
    private IStringLocalizer<OnlineBackupList> Loc { get; set; }

    [Parameter]
    public List<OnlineBackupModel> Backups { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Collapsible>(0);
        builder.AddAttribute(1, "BtnSizeclass", "s");
        builder.AddAttribute(2, "Collapsed", true);
        builder.AddAttribute(3, "Underlined", false);
        builder.AddAttribute(4, "HeaderTemplate", (RenderFragment)(header =>
        {
            header.OpenElement(5, "b");
            header.AddContent(6, Loc["DeleteBackupsDetails"].Value);
            header.CloseElement();
        }));
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(8, "ul");
            // Backups must be non-null when the body renders, since GroupBy throws on null; groups
            // follow first appearance, so backups for apps A, B, A give group A with two names,
            // then B with one.
            foreach (var group in Backups.GroupBy(gb => gb.ApplicationName))
            {
                content.OpenElement(9, "li");
                content.OpenElement(10, "b");
                content.AddContent(11, group.Key);
                content.CloseElement();
                content.AddMarkupContent(12, " : ");
                content.OpenElement(13, "ul");
                content.AddAttribute(14, "class", "app-group");
                // Sequence numbers stay constant inside the loops; the renderer matches repeated
                // entries by their order.
                foreach (var backup in group)
                {
                    content.OpenElement(15, "li");
                    content.OpenElement(16, "span");
                    content.AddContent(17, backup.CustomName);
                    content.CloseElement();
                    content.CloseElement();
                    content.OpenComponent<Spacer2>(19);
                    content.AddAttribute(20, "Vertical", true);
                    content.CloseComponent();
                }
                content.CloseElement();
                content.CloseElement();
                content.OpenComponent<Spacer2>(22);
                content.AddAttribute(23, "Vertical", true);
                content.CloseComponent();
            }
            content.CloseElement();
        }));
        builder.CloseComponent();
    }
}
