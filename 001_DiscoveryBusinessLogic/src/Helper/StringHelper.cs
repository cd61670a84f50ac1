using System.Globalization;
using System.Text;

namespace Discovery.BusinessLogic.Helper;

/// <summary>
/// Text helpers shared by the services and the views.
/// </summary>
public static class StringHelper
{
    /// <summary>
    /// Translates an enum value with the key "{EnumType}_{Value}" (e.g. "UserStatus_Created"), read
    /// from the resources of source's type unless a resource name is forced. A null value gives "".
    /// </summary>
    public static string TranslateEnum<T>(this object source, T value, string? forcedResourceQualifiedName = null)
    {
        if (value is null)
        {
            return string.Empty;
        }

        var enumType = Nullable.GetUnderlyingType(typeof(T)) ?? value.GetType();
        var resourceQualifiedName = !string.IsNullOrWhiteSpace(forcedResourceQualifiedName) ? forcedResourceQualifiedName : source.GetType().FullName;

        return StringLocalizerProvider.GetTranslation($"{enumType.Name}_{value}", resourceQualifiedName!);
    }

    /// <summary>
    /// First letter in upper case, the rest unchanged.
    /// </summary>
    public static string Capitalize(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }

        return char.ToUpper(value[0], CultureInfo.CurrentCulture) + value[1..];
    }

    /// <summary>
    /// "Élève à l'école" gives "Eleve a l'ecole".
    /// </summary>
    public static string RemoveDiacritics(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }

        var builder = new StringBuilder(value.Length);
        foreach (var c in value.Normalize(NormalizationForm.FormD))
        {
            if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
            {
                builder.Append(c);
            }
        }

        return builder.ToString().Normalize(NormalizationForm.FormC);
    }

    /// <summary>
    /// "06 12 34 56 78" gives "0612345678".
    /// </summary>
    public static string RemoveWhiteSpace(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }

        return string.Concat(value.Where(c => !char.IsWhiteSpace(c)));
    }

    /// <summary>
    /// Appends the CSS class, space separated, when the condition holds.
    /// </summary>
    public static StringBuilder AddClassIf(this StringBuilder builder, string cssClass, Func<bool> condition)
    {
        if (condition())
        {
            if (builder.Length > 0)
            {
                builder.Append(' ');
            }

            builder.Append(cssClass);
        }

        return builder;
    }
}
