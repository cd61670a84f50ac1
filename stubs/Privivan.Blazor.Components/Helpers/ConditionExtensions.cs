// Replaces the maker's UI kit: turns a data grid condition into the paginate condition of the same test.
using GridCondition = Privivan.Blazor.Components.Condition;
using PaginateCondition = Privivan.Common.Paginate.Condition;

namespace Privivan.Blazor.Components.Helpers;

public static class ConditionExtensions
{
    /// <summary>Both enums give each test the same value, so the value carries over.</summary>
    public static PaginateCondition ConvertCondition(this GridCondition condition) => (PaginateCondition)(int)condition;
}
