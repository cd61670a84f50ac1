/*
 * Tests StatusCodeHandlerComparer on its own, without the server. Sorting puts a handler bound to
 * one exact code first, then one bound to a single category, then one bound to several categories.
 * Two handlers with the same code, or the same category, make Compare throw
 * InvalidOperationException.
 */
using Discovery.BusinessLogic.Services;
using Xunit;

namespace Discovery.Tests;

/// <summary>The status-code rules that every service call runs through.</summary>
public class StatusCodeHandlerTests
{

    [Fact]
    public void Comparer_orders_exact_codes_first_then_narrower_categories_and_rejects_conflicts()
    {
        var comparer = new StatusCodeHandlerComparer();
        var broad = new StatusCodeHandler { StatusCodeCategory = StatusCodeCategories.Code400 | StatusCodeCategories.Code500 };
        var narrow = new StatusCodeHandler { StatusCodeCategory = StatusCodeCategories.Code400 };
        var exact = new StatusCodeHandler { StatusCode = 401 };

        var sorted = new[] { broad, narrow, exact }.OrderBy(h => h, comparer).ToArray();
        Assert.Equal(new[] { exact, narrow, broad }, sorted);

        Assert.Throws<InvalidOperationException>(() => comparer.Compare(exact, new StatusCodeHandler { StatusCode = 401 }));
        Assert.Throws<InvalidOperationException>(() => comparer.Compare(narrow, new StatusCodeHandler { StatusCodeCategory = StatusCodeCategories.Code400 }));
    }
}
