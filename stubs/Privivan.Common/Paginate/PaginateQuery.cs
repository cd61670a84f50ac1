// Replaces the maker's common library: a page request (skip, page size, sort keys, filter fields).
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace Privivan.Common.Paginate;

public class PaginateQuery
{
    public PaginateQuery() { }

    public PaginateQuery(int skip, int take, List<SortParameter> sortParams, List<Field> fields)
    {
        Skip = skip;
        PageSize = take;
        SortParameters = sortParams ?? new();
        Fields = fields ?? new();
    }

    public PaginateQuery(int skip, int take, IEnumerable<SortParameter> sortParameters, IEnumerable<Field> fields)
        : this(skip, take, sortParameters?.ToList()!, fields?.ToList()!)
    {
    }

    public int Skip { get; set; }

    /// <summary>Items per page; 0 or less means all.</summary>
    public int PageSize { get; set; }

    public List<SortParameter> SortParameters { get; set; } = new();

    public List<Field> Fields { get; set; } = new();

    /// <summary>
    /// Reads a query written by UrlExtension.AppendQueryToUrl, with or without indexation.
    /// Accepts a whole URL, a query string with or without '?', and ignores other parameters.
    /// </summary>
    public static PaginateQuery FromQueryString(string queryString)
    {
        var query = new PaginateQuery();
        var indexed = new Dictionary<string, object>();
        var start = queryString.IndexOf('?');
        foreach (var pair in queryString[(start + 1)..].Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            var parts = pair.Split('=', 2);
            var key = Uri.UnescapeDataString(parts[0].Replace('+', ' '));
            var value = parts.Length > 1 ? Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : "";
            var match = Regex.Match(key, @"^(sortParameters|fields)(?:\[(\d+)\])?\.(\w+)(?:\[\d+\])?$", RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                if (key.Equals("skip", StringComparison.OrdinalIgnoreCase)) query.Skip = int.Parse(value);
                else if (key.Equals("take", StringComparison.OrdinalIgnoreCase)) query.PageSize = int.Parse(value);
                continue;
            }

            var isSort = match.Groups[1].Value.Equals("sortParameters", StringComparison.OrdinalIgnoreCase);
            var member = match.Groups[3].Value.ToLowerInvariant();
            object? item;
            if (match.Groups[2].Success)
            {
                var id = match.Groups[1].Value.ToLowerInvariant() + match.Groups[2].Value;
                if (!indexed.TryGetValue(id, out item))
                {
                    item = isSort ? new SortParameter() : new Field();
                    indexed[id] = item;
                    if (item is SortParameter s) query.SortParameters.Add(s); else query.Fields.Add((Field)item);
                }
            }
            else if (member == "propertyname")
            {
                // Without indexation every item starts with its property name.
                item = isSort ? new SortParameter() : new Field();
                if (item is SortParameter s) query.SortParameters.Add(s); else query.Fields.Add((Field)item);
            }
            else
            {
                item = isSort ? query.SortParameters.LastOrDefault() : query.Fields.LastOrDefault();
            }

            switch (item, member)
            {
                case (SortParameter sort, "propertyname"): sort.PropertyName = value; break;
                case (SortParameter sort, "direction"): sort.Direction = Enum.Parse<ListSortDirection>(value, true); break;
                case (Field field, "propertyname"): field.PropertyName = value; break;
                case (Field field, "condition"): field.Condition = Enum.Parse<Condition>(value, true); break;
                case (Field field, "operator"): field.Operator = Enum.Parse<Operator>(value, true); break;
                case (Field field, "casesensitive"): field.CaseSensitive = bool.Parse(value); break;
                case (Field field, "value"):
                    field.Value = field.Value switch
                    {
                        null => value,
                        string first => new[] { first, value },
                        string[] values => values.Append(value).ToArray(),
                        _ => field.Value,
                    };
                    break;
            }
        }

        return query;
    }

    /// <summary>
    /// Filters the items by the fields (consecutive fields joined by Operator.Or form one "any of"
    /// group; groups must all hold), sorts them by the sort keys in order, then takes the page.
    /// Fields and sort keys naming a property the items lack are ignored.
    /// </summary>
    public PaginatedResponse<T> Apply<T>(IEnumerable<T> source)
    {
        var groups = new List<List<Field>>();
        foreach (var field in Fields)
        {
            if (field.Operator != Operator.Or || groups.Count == 0)
            {
                groups.Add(new List<Field>());
            }

            groups[^1].Add(field);
        }

        var items = source.Where(item => groups.All(group => group.Any(field => field.Matches(item))));
        IOrderedEnumerable<T>? sorted = null;
        foreach (var sort in SortParameters)
        {
            object? Key(T item) => PaginateValues.TryGetProperty(item, sort.PropertyName, out var value) ? value : null;
            var descending = sort.Direction == ListSortDirection.Descending;
            sorted = sorted is null
                ? (descending ? items.OrderByDescending(Key, SortComparer.Instance) : items.OrderBy(Key, SortComparer.Instance))
                : (descending ? sorted.ThenByDescending(Key, SortComparer.Instance) : sorted.ThenBy(Key, SortComparer.Instance));
        }

        var all = (sorted ?? items).ToList();
        var page = all.Skip(Math.Max(Skip, 0));
        return new PaginatedResponse<T>((PageSize > 0 ? page.Take(PageSize) : page).ToList(), all.Count);
    }

    private sealed class SortComparer : IComparer<object?>
    {
        public static readonly SortComparer Instance = new();

        public int Compare(object? x, object? y) => (x, y) switch
        {
            (null, null) => 0,
            (null, _) => -1,
            (_, null) => 1,
            (string a, string b) => string.Compare(a, b, StringComparison.CurrentCultureIgnoreCase),
            _ when x.GetType() == y.GetType() && x is IComparable => ((IComparable)x).CompareTo(y),
            _ => string.Compare(PaginateValues.Format(x), PaginateValues.Format(y), StringComparison.CurrentCultureIgnoreCase),
        };
    }
}
