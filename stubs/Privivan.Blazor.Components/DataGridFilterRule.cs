// Replaces the maker's UI kit: the filter value a data grid holds for one column.
namespace Privivan.Blazor.Components;

/// <summary>A rule whose Value is null (or blank text) does not filter.</summary>
public class DataGridFilterRule<TItem>
{
    public DataGridFilterRule(DataGridColumn<TItem> column)
    {
        Column = column;
    }

    public DataGridColumn<TItem> Column { get; }

    public string PropertyName => Column.PropertyName;

    public Type DataType => Column.DataType;

    public Condition Condition { get; set; }

    public object? Value { get; set; }

    public bool IsActive => Value is not null && !(Value is string text && string.IsNullOrWhiteSpace(text));
}
