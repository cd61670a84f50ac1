// Replaces the maker's UI kit: helpers for pages that drive a data grid.
using Microsoft.AspNetCore.Components;

namespace Privivan.Blazor.Components;

public static class Utilities
{
    /// <summary>
    /// Gives a column's filter its new value (a ChangeEventArgs or the value itself) and lets the
    /// grid reload. Does nothing without a grid or a column.
    /// </summary>
    public static Task HandleFilterRuleValueChangedAsync<TItem>(DataGrid<TItem>? grid, DataGridColumn<TItem>? column, object? value)
    {
        if (grid is null || column is null)
        {
            return Task.CompletedTask;
        }

        return grid.HandleFilterRuleValueChangedAsync(column, value as ChangeEventArgs ?? new ChangeEventArgs { Value = value });
    }
}
