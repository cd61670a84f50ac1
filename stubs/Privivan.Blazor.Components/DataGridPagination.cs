// Replaces the maker's UI kit: the page buttons of a data grid (or of any paged list).
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Privivan.Blazor.Components;

/// <summary>
/// Previous, at most MaxPaginationElement page numbers around the current page (first and last
/// always shown), next. Labels come from the cascaded DataGridOptions. A click raises PageChanged
/// with the page number (from 1). The grid passes CurrentPage; used alone the component keeps it.
/// </summary>
public class DataGridPagination : ComponentBase
{
    private int _page = 1;

    [CascadingParameter] public DataGridOptions? Options { get; set; }

    [Parameter] public int ItemsCount { get; set; }
    [Parameter] public int ItemsPerPage { get; set; } = 10;
    [Parameter] public int MaxPaginationElement { get; set; } = 7;
    [Parameter] public int? CurrentPage { get; set; }
    [Parameter] public EventCallback<int> PageChanged { get; set; }

    private int PageCount => Math.Max(1, (int)Math.Ceiling(ItemsCount / (double)Math.Max(1, ItemsPerPage)));

    protected override void OnParametersSet()
    {
        _page = Math.Clamp(CurrentPage ?? _page, 1, PageCount);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "nav");
        builder.AddAttribute(1, "class", "datagrid-pagination");
        AddButton(builder, 2, _page - 1, new MarkupString(Options?.PreviousPageLabel ?? "‹"), "previous", _page <= 1);
        int? previous = null;
        foreach (var page in VisiblePages())
        {
            if (previous is { } last && page > last + 1)
            {
                builder.OpenElement(3, "span");
                builder.AddAttribute(4, "class", "ellipsis");
                builder.AddContent(5, "…");
                builder.CloseElement();
            }

            AddButton(builder, 6, page, new MarkupString(page.ToString()), page == _page ? "page current" : "page", false);
            previous = page;
        }

        AddButton(builder, 7, _page + 1, new MarkupString(Options?.NextPageLabel ?? "›"), "next", _page >= PageCount);
        builder.CloseElement();
    }

    private IEnumerable<int> VisiblePages()
    {
        var max = Math.Max(3, MaxPaginationElement);
        if (PageCount <= max)
        {
            return Enumerable.Range(1, PageCount);
        }

        var around = max - 2;
        var start = Math.Clamp(_page - around / 2, 2, PageCount - around);
        return new[] { 1 }.Concat(Enumerable.Range(start, around)).Append(PageCount);
    }

    private void AddButton(RenderTreeBuilder builder, int sequence, int page, MarkupString label, string css, bool disabled)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", css);
        builder.AddAttribute(3, "disabled", disabled);
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToAsync(page)));
        builder.AddContent(5, label);
        builder.CloseElement();
        builder.CloseRegion();
    }

    private async Task GoToAsync(int page)
    {
        page = Math.Clamp(page, 1, PageCount);
        if (page == _page)
        {
            return;
        }

        _page = page;
        await PageChanged.InvokeAsync(page);
    }
}
