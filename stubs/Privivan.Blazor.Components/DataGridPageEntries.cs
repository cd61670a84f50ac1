// Replaces the maker's UI kit: the "items per page" chooser of a data grid.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Privivan.Blazor.Components;

/// <summary>
/// A label and a select of the page sizes in ItemsPerPage; choosing one raises ItemsPerPageChanged.
/// With ShowAllPagesSwitch an "all" entry (the item count) is offered too. Sizes above the item
/// count but the first are left out.
/// </summary>
public class DataGridPageEntries : ComponentBase
{
    private int? _selected;

    [Parameter] public string? Label { get; set; }
    [Parameter] public IEnumerable<int>? ItemsPerPage { get; set; }
    [Parameter] public EventCallback<int> ItemsPerPageChanged { get; set; }
    [Parameter] public int ItemsCount { get; set; }
    [Parameter] public bool? ShowAllPagesSwitch { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var sizes = (ItemsPerPage ?? Array.Empty<int>()).Where(s => s > 0).Distinct().ToList();
        var selected = _selected is { } chosen && (sizes.Contains(chosen) || chosen == ItemsCount) ? chosen : sizes.FirstOrDefault();
        builder.OpenElement(0, "div");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "class", Css.Join("datagrid-page-entries", AdditionalAttributes));
        if (!string.IsNullOrEmpty(Label))
        {
            builder.OpenElement(3, "label");
            builder.AddContent(4, Label);
            builder.CloseElement();
        }

        builder.OpenElement(5, "select");
        builder.AddAttribute(6, "value", selected.ToString());
        builder.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
        foreach (var size in sizes)
        {
            builder.OpenElement(8, "option");
            builder.AddAttribute(9, "value", size.ToString());
            builder.AddContent(10, size);
            builder.CloseElement();
        }

        if (ShowAllPagesSwitch == true && ItemsCount > 0 && !sizes.Contains(ItemsCount))
        {
            builder.OpenElement(11, "option");
            builder.AddAttribute(12, "value", ItemsCount.ToString());
            builder.AddContent(13, "∞");
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    private async Task OnChangeAsync(ChangeEventArgs args)
    {
        if (int.TryParse(args.Value?.ToString(), out var size) && size > 0)
        {
            _selected = size;
            await ItemsPerPageChanged.InvokeAsync(size);
        }
    }
}
