// Replaces the maker's UI kit: the button that opens and closes the detail rows of a grid row.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Privivan.Blazor.Components;

/// <summary>
/// Placed in a cell of a grid that has DataDetail: a button holding LabelButton that shows or hides
/// the row's detail rows. AdditionnalCellClass goes on the span around it.
/// </summary>
public class DataGridDetailRowToggleButton<TItem> : ComponentBase
{
    [CascadingParameter] public DataGridRow<TItem>? Row { get; set; }

    [Parameter] public RenderFragment? LabelButton { get; set; }
    [Parameter] public string? AdditionnalCellClass { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var open = Row is not null && Row.Grid.IsExpanded(Row.Item);
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", $"datagrid-detail-toggle {AdditionnalCellClass}".Trim());
        builder.OpenElement(2, "button");
        builder.AddMultipleAttributes(3, AdditionalAttributes);
        builder.AddAttribute(4, "type", "button");
        builder.AddAttribute(5, "class", Css.Join("detail-toggle", AdditionalAttributes, open ? "open" : null));
        builder.AddAttribute(6, "aria-expanded", open ? "true" : "false");
        builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Row?.Grid.ToggleDetail(Row.Item)));
        builder.AddEventStopPropagationAttribute(8, "onclick", true);
        builder.AddContent(9, LabelButton);
        builder.AddContent(10, open ? "▴" : "▾");
        builder.CloseElement();
        builder.CloseElement();
    }
}
