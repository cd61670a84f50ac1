using Discovery.BusinessLogic.Helper;

namespace Discovery.Client.Helpers;

/// <summary>
/// Builds option lists for filter drop-downs, where the empty key stands for "all".
/// </summary>
public static class FilterHelper
{
    /// <summary>
    /// Method used to transform an enum to a dictionary
    /// The key is the string representation of the enum
    /// The value is the translated string of the key
    /// </summary>
    /// <param name="source">This object is needed to find the translation resource</param>
    /// <param name="addAll">Determines if we add the key string.Empty with the translation of enumName+"_AllFiltering" (ex: CompanyType_AllFiltering)</param>
    /// <param name="forcedResourceQualifiedName">Determines the resource Qualified Name to translate the enum</param>
    /// <param name="exceptionInEnum">An array of enum element to not add</param>
    /// <typeparam name="T">Is the enum type</typeparam>
    /// <returns>A dictionary key=enumStringefied and value=the corresponding translation in language</returns>
    public static Dictionary<string, string> EnumToFilterDictionary<T>(this object source, bool addAll = true, string forcedResourceQualifiedName = null, string[] exceptionInEnum = null)
    {
        if (!typeof(T).IsEnum)
        {
            throw new ArgumentException("Type must be an enum");
        }

        Dictionary<string, string> enumPairs = new Dictionary<string, string>();

        if (addAll)
        {
            var resourceQualifiedName = !string.IsNullOrWhiteSpace(forcedResourceQualifiedName) ? forcedResourceQualifiedName : source.GetType().FullName;
            enumPairs.Add(string.Empty, StringLocalizerProvider.GetTranslation(typeof(T).Name + "_AllFiltering", resourceQualifiedName));
        }

        // Keys come from ToString, so two enum names sharing one value give the same key and
        // ToDictionary throws.
        foreach (var pair in Enum.GetValues(typeof(T)).Cast<T>().ToDictionary(key => key.ToString(), value => source.TranslateEnum(value, forcedResourceQualifiedName)))
        {
            if (exceptionInEnum == null || !exceptionInEnum.Contains(pair.Key))
            {
                enumPairs.Add(pair.Key, pair.Value);
            }
        }

        return enumPairs;
    }

    /// <summary>
    /// Method used to transform an set of enum to a dictionary
    /// The key is the string representation of the enum
    /// The value is the translated string of the key
    /// </summary>
    /// <param name="source">This object is needed to find the translation resource</param>
    /// <param name="ValueAvailables">Enum values available for filter</param>
    /// <param name="addAll">Determines if we add the key string.Empty with the translation of enumName+"_AllFiltering" (ex: CompanyType_AllFiltering)</param>
    /// <param name="forcedResourceQualifiedName">Determines the resource Qualified Name to translate the enum</param>
    /// <typeparam name="T">Is the enum type</typeparam>
    /// <returns>A dictionary key=enumStringefied and value=the corresponding translation in language</returns>
    public static Dictionary<string, string> EnumToFilterDictionary<T>(this object source, IEnumerable<T> ValueAvailables, bool addAll = true, string forcedResourceQualifiedName = null)
    {
        if (!typeof(T).IsEnum)
        {
            throw new ArgumentException("Type must be an enum");
        }

        var enumPairs = new Dictionary<string, string>();

        if (addAll)
        {
            var resourceQualifiedName = !string.IsNullOrWhiteSpace(forcedResourceQualifiedName) ? forcedResourceQualifiedName : source.GetType().FullName;
            enumPairs.Add(string.Empty, StringLocalizerProvider.GetTranslation(typeof(T).Name + "_AllFiltering", resourceQualifiedName));
        }

        // Throws on duplicate values in ValueAvailables, or on a value equal to the empty "all"
        // key.
        foreach (var pair in ValueAvailables.ToDictionary(key => key.ToString(), value => source.TranslateEnum(value, forcedResourceQualifiedName)))
        {
            enumPairs.Add(pair.Key, pair.Value);

        }

        return enumPairs;
    }
}
