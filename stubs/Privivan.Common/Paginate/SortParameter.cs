// Replaces the maker's common library: one sort key of a paginate query.
using System.ComponentModel;

namespace Privivan.Common.Paginate;

public class SortParameter
{
    public SortParameter() { }

    public SortParameter(string propertyName, ListSortDirection direction)
    {
        PropertyName = propertyName;
        Direction = direction;
    }

    public string PropertyName { get; set; } = "";

    public ListSortDirection Direction { get; set; }
}
