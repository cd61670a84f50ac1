// Replaces the maker's common library: writes query string parameters and paginate queries onto a URL.
namespace Privivan.Common.Paginate.Extensions;

/// <summary>
/// Plain static methods, so that a `using static` of this class can call them by name (a using
/// static does not bring extension methods in as names); UrlExtensions below makes them
/// extension methods for `url.AppendQueryToUrl(...)`.
/// </summary>
public static class UrlExtension
{
    /// <summary>Adds key=value; an empty value is left out unless addIfEmpty.</summary>
    public static string AppendQueryToUrl(string url, string key, string value, bool addIfEmpty = false)
    {
        if (string.IsNullOrEmpty(value) && !addIfEmpty)
        {
            return url;
        }

        var separator = url.Contains('?') ? (url.EndsWith('?') || url.EndsWith('&') ? "" : "&") : "?";
        return $"{url}{separator}{Uri.EscapeDataString(key)}={Uri.EscapeDataString(value ?? "")}";
    }

    /// <summary>
    /// Adds skip, take, the sort keys and the fields. With addIndexation each item and each value of
    /// an item is numbered (fields[0].value[1]=...); without it, items are told apart by order, each
    /// starting with its property name. PaginateQuery.FromQueryString reads both.
    /// </summary>
    public static string AppendQueryToUrl(string url, PaginateQuery query, bool addIndexation = false)
    {
        string Key(string list, int index, string member) => addIndexation ? $"{list}[{index}].{member}" : $"{list}.{member}";

        url = AppendQueryToUrl(AppendQueryToUrl(url, "skip", query.Skip.ToString()), "take", query.PageSize.ToString());
        for (var i = 0; i < query.SortParameters.Count; i++)
        {
            var sort = query.SortParameters[i];
            url = AppendQueryToUrl(url, Key("sortParameters", i, "propertyName"), sort.PropertyName, true);
            url = AppendQueryToUrl(url, Key("sortParameters", i, "direction"), sort.Direction.ToString());
        }

        for (var i = 0; i < query.Fields.Count; i++)
        {
            var field = query.Fields[i];
            url = AppendQueryToUrl(url, Key("fields", i, "propertyName"), field.PropertyName, true);
            url = AppendQueryToUrl(url, Key("fields", i, "condition"), ((int)field.Condition).ToString());
            url = AppendQueryToUrl(url, Key("fields", i, "operator"), field.Operator.ToString());
            if (field.CaseSensitive is { } caseSensitive)
            {
                url = AppendQueryToUrl(url, Key("fields", i, "caseSensitive"), caseSensitive.ToString());
            }

            var values = PaginateValues.Strings(field.Value);
            for (var v = 0; v < values.Count; v++)
            {
                url = AppendQueryToUrl(url, Key("fields", i, "value") + (addIndexation ? $"[{v}]" : ""), values[v] ?? "", true);
            }
        }

        return url;
    }
}

public static class UrlExtensions
{
    public static string AppendQueryToUrl(this string url, string key, string value, bool addIfEmpty = false)
        => UrlExtension.AppendQueryToUrl(url, key, value, addIfEmpty);

    public static string AppendQueryToUrl(this string url, PaginateQuery query, bool addIndexation = false)
        => UrlExtension.AppendQueryToUrl(url, query, addIndexation);
}
