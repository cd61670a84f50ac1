using System.Globalization;
using Privivan.Common.Paginate;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// Builds the paginate fields of the mobile filter panels of the bills and credits lists, the way
/// the desktop grids build theirs.
/// </summary>
internal static class MobileListFilter
{
    public static void AddContains(List<Field> fields, string propertyName, string? value)
    {
        if (!string.IsNullOrWhiteSpace(value))
        {
            fields.Add(new Field(propertyName, Condition.Contains, value.Trim()));
        }
    }

    public static void AddEquals(List<Field> fields, string propertyName, string? value)
    {
        if (!string.IsNullOrWhiteSpace(value))
        {
            fields.Add(new Field(propertyName, Condition.Equal, value.Trim()));
        }
    }

    /// <summary>The whole last day is included: an end on 31/03 stands for 31/03 23:59:59.</summary>
    public static void AddDateRange(List<Field> fields, string propertyName, DateTime start, DateTime end)
    {
        if (start != default && end != default)
        {
            fields.Add(new Field(propertyName, Condition.Between, new object[] { start, end.Date.AddDays(1).AddSeconds(-1) }));
        }
    }

    /// <summary>The amount is typed with a comma or a dot as decimal separator; anything else is ignored.</summary>
    public static void AddAmount(List<Field> fields, string propertyName, string? value)
    {
        if (!string.IsNullOrWhiteSpace(value)
            && decimal.TryParse(value.Trim().Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var amount))
        {
            fields.Add(new Field(propertyName, Condition.Equal, amount));
        }
    }
}
