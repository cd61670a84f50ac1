using System.ComponentModel;
using Privivan.Common.Paginate;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// Builds the paginate query of a data grid page. The grids hand their sort direction as their own
/// enum (Ascending / Descending, or None / null when nothing is sorted), read here by member name.
/// </summary>
internal static class GridQuery
{
    public static PaginateQuery Create(int skip, int take, string? sortedColumn, Enum? sortDirection,
        ListSortDirection defaultDirection, IEnumerable<Field>? fields)
    {
        var sorts = new List<SortParameter>();
        if (!string.IsNullOrWhiteSpace(sortedColumn))
        {
            sorts.Add(new SortParameter(sortedColumn, ToListSortDirection(sortDirection) ?? defaultDirection));
        }

        return new PaginateQuery(skip, take, sorts, fields?.ToList() ?? new List<Field>());
    }

    /// <summary>Null for no direction (null, None or an unknown member).</summary>
    public static ListSortDirection? ToListSortDirection(Enum? sortDirection)
    {
        if (sortDirection is null)
        {
            return null;
        }

        var type = sortDirection.GetType();
        if (Enum.TryParse(type, nameof(ListSortDirection.Descending), out var descending) && sortDirection.Equals(descending))
        {
            return ListSortDirection.Descending;
        }
        if (Enum.TryParse(type, nameof(ListSortDirection.Ascending), out var ascending) && sortDirection.Equals(ascending))
        {
            return ListSortDirection.Ascending;
        }

        return null;
    }
}
