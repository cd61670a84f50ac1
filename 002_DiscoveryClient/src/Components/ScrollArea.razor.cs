/*
 * Wraps child content in a "scrollable" div and moves its scroll bars with inline CSS: "direction:
 * rtl" for a left vertical bar and a 180-degree X rotation for a top horizontal bar.
 */
using Discovery.Dto.Enumerations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Discovery.Client.Components;

public class ScrollArea : ComponentBase
{
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public Positions VerticalBarPosition { get; set; } = Positions.right;

    [Parameter]
    public Positions HorizontalBarPosition { get; set; } = Positions.bottom;

    /// <summary>
    /// Builds the inline style from both parameters. With the defaults (right, bottom) it returns
    /// an empty string; with left and top it returns both rules joined.
    /// </summary>
    private string Style()
    {
        string style = string.Empty;

        if (VerticalBarPosition == Positions.left)
            style += "direction: rtl;";

        if (HorizontalBarPosition == Positions.top)
            style += "transform:rotateX(180deg); -ms-transform:rotateX(180deg); -webkit-transform:rotateX(180deg);";

        return style;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "scrollable");
        builder.AddAttribute(2, "style", Style());

        if (ChildContent != null)
            builder.AddContent(3, ChildContent);

        builder.CloseElement();
    }
}
