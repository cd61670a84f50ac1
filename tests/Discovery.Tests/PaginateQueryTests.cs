using System.ComponentModel;
using Privivan.Common.Paginate;
using Privivan.Common.Paginate.Extensions;
using Xunit;

namespace Discovery.Tests;

/// <summary>The paginate query: its trip through a URL and its rules on an in-memory list.</summary>
public class PaginateQueryTests
{
    private record Row(string Name, decimal Amount, DateTime Date, string? Code);

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Query_survives_the_trip_through_a_url(bool addIndexation)
    {
        var from = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        var query = new PaginateQuery(20, 10,
            new List<SortParameter> { new("Date", ListSortDirection.Descending), new("Name", ListSortDirection.Ascending) },
            new List<Field>
            {
                new("Name", Condition.Contains, "é & ?"),
                new("Date", Condition.DateRange, new[] { from, from.AddDays(1) }),
                new("Code", Condition.Eq, "A", Operator.Or),
                new("Amount", (Condition)(Condition.Equal | Condition.LessThan), 12.5m),
            });

        var url = "api/v1/tier/123/clientsPaginated".AppendQueryToUrl(query, addIndexation);
        var back = PaginateQuery.FromQueryString(url);

        Assert.StartsWith("api/v1/tier/123/clientsPaginated?skip=20&take=10&", url);
        Assert.Equal((20, 10), (back.Skip, back.PageSize));
        Assert.Equal(new[] { ("Date", ListSortDirection.Descending), ("Name", ListSortDirection.Ascending) },
            back.SortParameters.Select(s => (s.PropertyName, s.Direction)));
        Assert.Equal(new[] { "Name", "Date", "Code", "Amount" }, back.Fields.Select(f => f.PropertyName));
        Assert.Equal(new[] { Condition.Contains, Condition.Between, Condition.Equal, Condition.LessThanOrEquals }, back.Fields.Select(f => f.Condition));
        Assert.Equal(Operator.Or, back.Fields[2].Operator);
        Assert.Equal("é & ?", back.Fields[0].Value);
        Assert.Equal(new[] { from.ToString("o"), from.AddDays(1).ToString("o") }, back.Fields[1].Value);
        Assert.Equal("12.5", back.Fields[3].Value);
        Assert.Equal(url, "api/v1/tier/123/clientsPaginated".AppendQueryToUrl(back, addIndexation));
    }

    [Fact]
    public void Apply_filters_then_sorts_then_pages()
    {
        var day = new DateTime(2024, 3, 10);
        var rows = new List<Row>
        {
            new("Étienne", 10m, day, "A"),
            new("etienne bis", 30m, day.AddDays(1), null),
            new("Paul", 20m, day.AddDays(2), "B"),
            new("Marc", 20m, day.AddDays(-5), "C"),
        };
        PaginatedResponse<Row> Run(int skip, int take, List<Field> fields, params SortParameter[] sorts) =>
            new PaginateQuery(skip, take, sorts.ToList(), fields).Apply(rows);
        string Names(PaginatedResponse<Row> r) => string.Join(",", r.Datas.Select(x => x.Name));

        // Text tests ignore case and accents; negation, emptiness and combined flags.
        Assert.Equal("Étienne,etienne bis", Names(Run(0, 0, new() { new("Name", Condition.Contains, "ETIENNE") })));
        Assert.Equal("etienne bis", Names(Run(0, 0, new() { new("Code", Condition.IsEmpty) })));
        Assert.Equal("Étienne,Paul,Marc", Names(Run(0, 0, new() { new("Code", Condition.NotEmpty) })));
        Assert.Equal("Étienne,Paul,Marc", Names(Run(0, 0, new() { new("Amount", Condition.LessOrEqual, "20") })));
        Assert.Equal("etienne bis,Paul", Names(Run(0, 0, new() { new("Name", Condition.DoesNotStartWith, "m"), new("Amount", Condition.NotEquals, 10m) })));
        // Between takes both ends; several values of Eq mean any of them.
        Assert.Equal("Étienne,etienne bis", Names(Run(0, 0, new() { new("Date", Condition.Between, new[] { day, day.AddDays(1) }) })));
        Assert.Equal("Paul,Marc", Names(Run(0, 0, new() { new("Code", Condition.Eq, new[] { "B", "C" }) })));
        // Or joins a field to the one before it; groups must all hold; unknown properties are ignored.
        Assert.Equal("Étienne,Paul", Names(Run(0, 0, new()
        {
            new("Amount", Condition.LessThan, 30m),
            new("Code", Condition.Eq, "A", Operator.None),
            new("Name", Condition.StartsWith, "pa", Operator.Or),
            new("Missing", Condition.Eq, "x"),
        })));

        // Sort keys apply in order; the total counts every match before the page is cut.
        var page = Run(1, 2, new() { new("Amount", Condition.GreaterThanOrEquals, 20m) },
            new SortParameter("Amount", ListSortDirection.Descending), new SortParameter("Name", ListSortDirection.Ascending));
        Assert.Equal(3, page.TotalItems);
        Assert.Equal("Marc,Paul", Names(page));
        Assert.Equal("etienne bis,Paul", Names(Run(2, 5, new(), new SortParameter("Date", ListSortDirection.Ascending))));
    }
}
