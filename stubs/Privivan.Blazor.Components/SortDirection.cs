// Replaces the maker's UI kit: the sort direction of a data grid column.
namespace Privivan.Blazor.Components;

public enum SortDirection
{
    None,
    Ascending,
    Descending,
    Asc = Ascending,
}
