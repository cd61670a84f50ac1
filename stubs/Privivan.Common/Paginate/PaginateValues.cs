// Replaces the maker's common library: value conversions shared by the paginate query's filter, sort and URL code.
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace Privivan.Common.Paginate;

internal static class PaginateValues
{
    /// <summary>Invariant text of a value; dates in round-trip format.</summary>
    public static string? Format(object? value) => value switch
    {
        null => null,
        string s => s,
        DateTime d => d.ToString("o", CultureInfo.InvariantCulture),
        DateTimeOffset d => d.ToString("o", CultureInfo.InvariantCulture),
        JsonElement { ValueKind: JsonValueKind.String } e => e.GetString(),
        JsonElement { ValueKind: JsonValueKind.Null or JsonValueKind.Undefined } => null,
        JsonElement e => e.GetRawText(),
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => value.ToString(),
    };

    /// <summary>A field value as a list of texts: one per array element, none for null.</summary>
    public static List<string?> Strings(object? value) => value switch
    {
        null => new(),
        string s => new() { s },
        JsonElement { ValueKind: JsonValueKind.Array } e => e.EnumerateArray().Select(x => Format(x)).ToList(),
        JsonElement { ValueKind: JsonValueKind.Null or JsonValueKind.Undefined } => new(),
        IEnumerable list => list.Cast<object?>().Select(Format).ToList(),
        _ => new() { Format(value) },
    };

    public static bool TryGetProperty(object? item, string path, out object? value)
    {
        value = item;
        foreach (var name in path.Split('.'))
        {
            if (value is null)
            {
                return true;
            }

            var property = value.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property is null)
            {
                return false;
            }

            value = property.GetValue(value);
        }

        return true;
    }

    /// <summary>Compares a property value with a text parsed to the property's type; null when there is nothing to compare.</summary>
    public static int? Compare(object property, string? value, bool ignoreCase)
    {
        if (value is null)
        {
            return null;
        }

        if (property is not string && Parse(value, property.GetType()) is { } other)
        {
            return Comparer.Default.Compare(property, other);
        }

        return string.Compare(Text(Format(property), ignoreCase), Text(value, ignoreCase), StringComparison.Ordinal);
    }

    public static object? Parse(string value, Type type)
    {
        type = Nullable.GetUnderlyingType(type) ?? type;
        if (type == typeof(DateTime))
        {
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var date) ? date : null;
        }

        if (type.IsEnum)
        {
            return Enum.TryParse(type, value, true, out var result) ? result : null;
        }

        var converter = TypeDescriptor.GetConverter(type);
        // Invariant text first ("215.50"), then as the client's culture writes it ("215,50").
        return converter.CanConvertFrom(typeof(string))
            ? ConvertFrom(converter, value, CultureInfo.InvariantCulture) ?? ConvertFrom(converter, value, CultureInfo.CurrentCulture)
            : null;
    }

    private static object? ConvertFrom(TypeConverter converter, string value, CultureInfo culture)
    {
        try
        {
            return converter.ConvertFromString(null, culture, value);
        }
        catch (Exception e) when (e is FormatException or ArgumentException or NotSupportedException || e.InnerException is FormatException)
        {
            return null;
        }
    }

    /// <summary>Text for text tests: without accents and lower case unless the test is case sensitive.</summary>
    public static string Text(string? value, bool ignoreCase)
    {
        value ??= "";
        if (!ignoreCase)
        {
            return value;
        }

        var builder = new StringBuilder();
        foreach (var c in value.Normalize(NormalizationForm.FormD))
        {
            if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
            {
                builder.Append(char.ToLowerInvariant(c));
            }
        }

        return builder.ToString();
    }

    public static TimeSpan? TimeOfDay(object value) => value switch
    {
        TimeSpan t => t,
        DateTime d => d.TimeOfDay,
        DateTimeOffset d => d.TimeOfDay,
        _ => null,
    };
}
