/*
 * Renders a filter tile that shows TileText next to a small solid close icon. Clicking the icon
 * runs CloseIconClick, which passes the click on to the parent's OnClick callback when one is
 * bound.
 */
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Threading.Tasks;

namespace Discovery.Client.Components.Filter;

public class DiscoveryFilterTile : ComponentBase
{
    /// <summary>
    /// Texte de la tuile.
    /// </summary>
    [Parameter] 
    public string TileText { get; set; }

    /// <summary>
    /// Action lorsque l'on clique sur la croix.
    /// </summary>
    [Parameter] 
    public EventCallback OnClick { get; set; }

    private async Task CloseIconClick()
    {
        // Skips the call when no handler is bound, so a tile without an OnClick binding has a
        // close icon that does nothing.
        if (OnClick.HasDelegate)
        {
            await OnClick.InvokeAsync();
        }
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // The renderer diffs this tree using the sequence numbers 0 to 14, so each number must
        // stay fixed to its position and unique.
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "discovery-filter-tile");
        __builder.AddAttribute(2, "b-0g80y3qlqg");

        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "b-0g80y3qlqg");
        __builder.AddContent(5, TileText);
        __builder.CloseElement();

        __builder.AddMarkupContent(6, "\n    ");

        __builder.OpenElement(7, "div");
        __builder.AddAttribute(8, "b-0g80y3qlqg");

        __builder.OpenComponent<IconComponent>(9);
        __builder.AddAttribute(10, "class", "tile-delete");
        // Passing this as the receiver lets Blazor re-render this tile after the handler finishes.
        __builder.AddAttribute(11, "OnClick", EventCallback.Factory.Create(this, CloseIconClick));
        __builder.AddAttribute(12, "Icon", Icons.Close);
        __builder.AddAttribute(13, "IconStyle", IconStyle.Solid);
        __builder.AddAttribute(14, "Size", IconSize.Small);
        __builder.CloseComponent();

        __builder.CloseElement();
        __builder.CloseElement();
    }
}
