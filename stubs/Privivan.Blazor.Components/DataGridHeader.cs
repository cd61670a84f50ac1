// Replaces the maker's UI kit: the header rows of a data grid (titles, sort buttons, inline filters).
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Privivan.Blazor.Components;

/// <summary>
/// Placed in the grid's HeaderTemplate (or drawn by the grid). One row of column titles, where an
/// orderable column sorts on click and shows SortNone, SortAscending or SortDescending; then, with
/// Options.InlineFilters, one row with the Filter of each filterable column.
/// </summary>
public class DataGridHeader<TItem> : ComponentBase
{
    [CascadingParameter] public DataGrid<TItem>? Grid { get; set; }

    [Parameter] public RenderFragment? SortNone { get; set; }
    [Parameter] public RenderFragment? SortAscending { get; set; }
    [Parameter] public RenderFragment? SortDescending { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Grid is null)
        {
            return;
        }

        var options = Grid.GridOptions;
        builder.OpenElement(0, "tr");
        builder.AddAttribute(1, "class", "datagrid-header-row");
        if (options.ShowSelectBoxes)
        {
            builder.OpenElement(2, "th");
            builder.AddAttribute(3, "class", "datagrid-select");
            builder.OpenElement(4, "input");
            builder.AddAttribute(5, "type", "checkbox");
            builder.AddAttribute(6, "checked", Grid.AllSelected);
            builder.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, Grid.ToggleAllAsync));
            builder.CloseElement();
            builder.CloseElement();
        }

        foreach (var column in Grid.Columns)
        {
            var direction = Grid.SortDirectionOf(column);
            builder.OpenElement(8, "th");
            builder.AddAttribute(9, "class", $"datagrid-header-cell text-{Css.Of(column.TextAlignment)}{(column.IsOrderable ? " orderable" : "")}");
            if (!string.IsNullOrEmpty(column.Width))
            {
                builder.AddAttribute(10, "style", $"width: {column.Width}");
            }

            if (column.IsOrderable)
            {
                builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Grid.Sort(column)));
                builder.AddAttribute(12, "aria-sort", direction switch
                {
                    SortDirection.Ascending => "ascending",
                    SortDirection.Descending => "descending",
                    _ => "none",
                });
            }

            builder.OpenElement(13, "span");
            builder.AddAttribute(14, "class", "datagrid-header-title");
            builder.AddContent(15, column.Name);
            builder.CloseElement();
            if (column.IsOrderable)
            {
                builder.OpenElement(16, "span");
                builder.AddAttribute(17, "class", "datagrid-sort");
                builder.AddContent(18, direction switch
                {
                    SortDirection.Ascending => SortAscending,
                    SortDirection.Descending => SortDescending,
                    _ => SortNone,
                });
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.CloseElement();

        if (options.InlineFilters && Grid.Columns.Any(c => c.IsFilterable && c.Filter is not null))
        {
            builder.OpenElement(19, "tr");
            builder.AddAttribute(20, "class", "datagrid-filter-row");
            if (options.ShowSelectBoxes)
            {
                builder.OpenElement(21, "th");
                builder.CloseElement();
            }

            foreach (var column in Grid.Columns)
            {
                builder.OpenElement(22, "th");
                builder.AddAttribute(23, "class", "datagrid-filter-cell");
                if (column.IsFilterable && column.Filter is not null)
                {
                    builder.AddContent(24, column.Filter(column));
                }

                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
