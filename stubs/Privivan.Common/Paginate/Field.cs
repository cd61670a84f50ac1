// Replaces the maker's common library: one filter rule of a paginate query.
namespace Privivan.Common.Paginate;

/// <summary>
/// Filters on a property (a dotted path is allowed). Value is one value or an array of values
/// (Between/DateRange: start and end; other conditions: any of them).
/// </summary>
public class Field
{
    public Field() { }

    public Field(string propertyName, Condition condition, object? value = null, Operator @operator = Operator.And, bool? caseSensitive = null)
    {
        PropertyName = propertyName;
        Condition = condition;
        Value = value;
        Operator = @operator;
        CaseSensitive = caseSensitive;
    }

    /// <summary>Takes a condition of another enum (a data grid's) by its name.</summary>
    public Field(string propertyName, Enum condition, object? value = null, Operator @operator = Operator.And, bool? caseSensitive = null)
        : this(propertyName, ConditionFromName(condition), value, @operator, caseSensitive)
    {
    }

    public string PropertyName { get; set; } = "";

    public Condition Condition { get; set; }

    public object? Value { get; set; }

    public Operator Operator { get; set; }

    /// <summary>Text tests ignore case and accents unless this is true.</summary>
    public bool? CaseSensitive { get; set; }

    private static Condition ConditionFromName(Enum condition)
    {
        var name = condition.ToString().Replace("_", "");
        if (name.StartsWith("FilterCondition", StringComparison.OrdinalIgnoreCase))
        {
            name = name["FilterCondition".Length..];
        }

        return Enum.TryParse(name, true, out Condition result)
            ? result
            : throw new ArgumentException($"No paginate condition for {condition}.", nameof(condition));
    }

    internal bool Matches(object? item)
    {
        if (!PaginateValues.TryGetProperty(item, PropertyName, out var property))
        {
            return true;
        }

        var condition = (int)Condition;
        var result = Test(property, condition & 1023) || ((condition & 1024) != 0 && property is null);
        return (condition & 2048) != 0 ? !result : result;
    }

    private bool Test(object? property, int bits)
    {
        var values = PaginateValues.Strings(Value);
        var ignoreCase = CaseSensitive != true;
        if ((bits & (int)Condition.IsEmpty) != 0 && string.IsNullOrWhiteSpace(PaginateValues.Format(property)))
        {
            return true;
        }

        if (property is null)
        {
            return false;
        }

        var text = PaginateValues.Text(PaginateValues.Format(property), ignoreCase);
        foreach (var value in values)
        {
            int? compare = PaginateValues.Compare(property, value, ignoreCase);
            var valueText = PaginateValues.Text(value, ignoreCase);
            if (((bits & 1) != 0 && compare == 0)
                || ((bits & 2) != 0 && compare < 0)
                || ((bits & 4) != 0 && compare > 0)
                || ((bits & (int)Condition.In) != 0 && compare == 0)
                || ((bits & (int)Condition.Contains) != 0 && text.Contains(valueText))
                || ((bits & (int)Condition.StartsWith) != 0 && text.StartsWith(valueText))
                || ((bits & (int)Condition.EndsWith) != 0 && text.EndsWith(valueText))
                || ((bits & (int)Condition.TimeSpanEquals) != 0 && PaginateValues.TimeOfDay(property) is { } time
                    && TimeSpan.TryParse(value, System.Globalization.CultureInfo.InvariantCulture, out var wanted) && time == wanted))
            {
                return true;
            }
        }

        return (bits & (int)Condition.Between) != 0 && values.Count > 0
            && PaginateValues.Compare(property, values[0], ignoreCase) >= 0
            && (values.Count < 2 || PaginateValues.Compare(property, values[1], ignoreCase) <= 0);
    }
}
