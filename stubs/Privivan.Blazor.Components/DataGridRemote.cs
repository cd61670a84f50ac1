// Replaces the maker's UI kit: what a data grid hands to, and gets from, its remote data provider.
using System.Collections;

namespace Privivan.Blazor.Components;

/// <summary>
/// Asked for each page, sort and filter change: skip and take give the page; filters are keyed by
/// the columns' property names; sortedColumn is empty and sortDirection null when nothing is sorted.
/// </summary>
public delegate Task<DataGridRemotePageResult<TItem>> DataGridRemoteDataProvider<TItem>(
    int skip,
    int take,
    IReadOnlyDictionary<string, DataGridRemoteFilter> filters,
    string sortedColumn,
    SortDirection? sortDirection,
    CancellationToken cancellationToken);

/// <summary>The filter of one column: its condition and the value typed or chosen.</summary>
public class DataGridRemoteFilter
{
    public DataGridRemoteFilter(Condition condition, object? value)
    {
        Condition = condition;
        Value = value;
    }

    public Condition Condition { get; }

    public object? Value { get; }
}

/// <summary>One page of items and the count of all items that match.</summary>
public class DataGridRemotePageResult<TItem> : IEnumerable<TItem>
{
    public DataGridRemotePageResult(int totalItems, IEnumerable<TItem>? items)
    {
        TotalItems = totalItems;
        Items = items?.ToList() ?? new List<TItem>();
    }

    public int TotalItems { get; }

    public IReadOnlyList<TItem> Items { get; }

    public IEnumerator<TItem> GetEnumerator() => Items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
