// Replaces the maker's UI kit: the filter condition of a data grid column.
namespace Privivan.Blazor.Components;

/// <summary>
/// Same bit values as Privivan.Common.Paginate.Condition (1 equal, 2 less, 4 greater, 8 contains,
/// 16 starts, 32 ends, 64 empty, 128 in, 256 between, 512 time of day, 1024 "or null", 2048 "not"),
/// so that a cast turns one into the other. Several names share a value because callers spell the
/// same test in different ways.
/// </summary>
public enum Condition
{
    Equal = 1, Equals = Equal, EqualsTo = Equal, EqualsCondition = Equal,
    LessThan = 2, Less = LessThan, IsLessThan = LessThan,
    GreaterThan = 4, Greater = GreaterThan, IsGreaterThan = GreaterThan,
    LessThanOrEqualTo = Equal | LessThan, LessThanOrEquals = LessThanOrEqualTo, LessOrEqualTo = LessThanOrEqualTo,
    LessOrEqual = LessThanOrEqualTo, IsLessThanOrEqualTo = LessThanOrEqualTo,
    GreaterThanOrEqualTo = Equal | GreaterThan, GreaterThanOrEquals = GreaterThanOrEqualTo, GreaterOrEqualTo = GreaterThanOrEqualTo,
    GreaterOrEqual = GreaterThanOrEqualTo, IsGreaterThanOrEqualTo = GreaterThanOrEqualTo,
    Contains = 32,
    StartsWith = 16,
    EndsWith = 8,
    IsEmpty = 64,
    In = 128,
    Between = 256, DateRange = Between,
    TimeSpanEquals = 512,
    LessThanOrNull = 1024 | LessThan,
    GreaterThanOrNull = 1024 | GreaterThan,
    NotEquals = 2048 | Equal, NotEqual = NotEquals, NotEqualsTo = NotEquals, DoesNotEqual = NotEquals,
    NotContains = 2048 | Contains, DoesNotContain = NotContains, DoesNotContains = NotContains,
    DoesNotStartWith = 2048 | StartsWith,
    DoesNotEndWith = 2048 | EndsWith,
    NotEmpty = 2048 | IsEmpty, IsNotEmpty = NotEmpty,
}
