using System.Globalization;

namespace Discovery.BusinessLogic.Helper;

public static class FormatHelper
{
    /// <summary>
    /// Adapts a format to the current culture. For dates, "/" becomes the culture's date separator
    /// ("dd/MM/yy" stays "dd/MM/yy" in French, gives "dd.MM.yy" in German); other formats are
    /// returned unchanged.
    /// </summary>
    public static string GetCultureFormat<T>(string format)
    {
        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);

        if (type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(DateOnly))
        {
            return format.Replace("/", CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator);
        }

        return format;
    }
}
