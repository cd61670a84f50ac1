// Replaces the maker's UI kit: the values chosen in a list (a suggestion list, a multi-select filter).
namespace Privivan.Blazor.Components.DataGrid;

public class DataGridOnChangeArgs
{
    public DataGridOnChangeArgs(IEnumerable<string> values)
    {
        Values = values.ToList();
    }

    public IReadOnlyList<string> Values { get; }
}
