// Replaces the maker's UI kit: the search box of a data grid.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Privivan.Blazor.Components;

/// <summary>A text input (with the Icon before it); each input raises InputChanged with the text.</summary>
public class DataGridSearch : ComponentBase
{
    [Parameter] public EventCallback<string> InputChanged { get; set; }
    [Parameter] public RenderFragment? Icon { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "class", Css.Join("datagrid-search", AdditionalAttributes));
        builder.AddContent(3, Icon);
        builder.OpenElement(4, "input");
        builder.AddAttribute(5, "type", "search");
        builder.AddAttribute(6, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, args => InputChanged.InvokeAsync(args.Value?.ToString() ?? "")));
        builder.CloseElement();
        builder.CloseElement();
    }
}
