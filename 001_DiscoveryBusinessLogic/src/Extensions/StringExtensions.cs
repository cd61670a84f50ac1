using Discovery.BusinessLogic.Helper;

namespace Discovery.BusinessLogic.Extensions;

public static class StringExtensions
{
    /// <summary>
    /// Same as StringHelper.Capitalize: first letter upper case, the rest unchanged.
    /// </summary>
    public static string Capitalize(this string value) => StringHelper.Capitalize(value);
}
