// Replaces the maker's common library: the condition of a paginate filter field.
namespace Privivan.Common.Paginate;

/// <summary>
/// Bit flags, so that combinations read as "any of": Equal | LessThan is less than or equal.
/// 1024 lets a null value match too; 2048 negates the whole test. Several names share a value
/// because callers spell the same test in different ways.
/// </summary>
[Flags]
public enum Condition
{
    Equal = 1, Eq = Equal, Equals = Equal, EqualsTo = Equal, EqualsCondition = Equal,
    LessThan = 2, Less = LessThan, IsLessThan = LessThan, Inf = LessThan,
    GreaterThan = 4, Greater = GreaterThan, IsGreaterThan = GreaterThan, Sup = GreaterThan,
    LessThanOrEquals = Equal | LessThan, LessThanOrEqualTo = LessThanOrEquals, LessOrEqualTo = LessThanOrEquals,
    LessOrEqual = LessThanOrEquals, LowerOrEqual = LessThanOrEquals, IsLessThanOrEqualTo = LessThanOrEquals,
    GreaterThanOrEquals = Equal | GreaterThan, GreaterThanOrEqualTo = GreaterThanOrEquals, GreaterOrEqualTo = GreaterThanOrEquals,
    GreaterOrEqual = GreaterThanOrEquals, IsGreaterThanOrEqualTo = GreaterThanOrEquals,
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

/// <summary>How a field joins the field before it: Or puts both in one "any of" group; None and And start a new group that must hold too.</summary>
public enum Operator
{
    None,
    And,
    Or,
}
