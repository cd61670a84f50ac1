// Replaces the maker's UI kit: joins css classes with the "class" attribute a caller passed.
namespace Privivan.Blazor.Components;

internal static class Css
{
    /// <summary>The base class, the caller's "class" attribute if any, then the extra classes that are not empty.</summary>
    public static string Join(string baseClass, IReadOnlyDictionary<string, object>? attributes, params string?[] extra)
    {
        var parts = new List<string> { baseClass };
        if (attributes is not null && attributes.TryGetValue("class", out var css) && css?.ToString() is { Length: > 0 } text)
        {
            parts.Add(text);
        }

        parts.AddRange(extra.Where(e => !string.IsNullOrWhiteSpace(e))!);
        return string.Join(' ', parts.Where(p => p.Length > 0));
    }

    /// <summary>Lower-case class name of an enum value: "Primary_2" gives "primary-2".</summary>
    public static string Of(Enum value) => value.ToString().ToLowerInvariant().Replace('_', '-');
}
