// Replaces the maker's UI kit: a column of a data grid.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;

namespace Privivan.Blazor.Components;

/// <summary>
/// Declared inside the grid's ColumnsTemplate; renders nothing itself and registers with the grid,
/// which draws its header (Name), its filter (Filter, given the column) and its cells (Template, or
/// the value of PropertyExpression). PropertyName, the member PropertyExpression reads, keys the
/// column's sort and filter.
/// </summary>
public class DataGridColumn<TItem> : ComponentBase, IDisposable
{
    private Expression<Func<TItem, object>>? _compiledExpression;
    private Func<TItem, object>? _getter;

    [CascadingParameter] public DataGrid<TItem>? Grid { get; set; }

    [Parameter] public string? Name { get; set; }
    [Parameter] public Expression<Func<TItem, object>>? PropertyExpression { get; set; }
    [Parameter] public bool IsOrderable { get; set; }
    [Parameter] public bool IsFilterable { get; set; }
    [Parameter] public Condition? FilterCondition { get; set; }
    [Parameter] public IEnumerable<string>? FilterFormats { get; set; }
    [Parameter] public RenderFragment<DataGridColumn<TItem>>? Filter { get; set; }
    [Parameter] public RenderFragment<TItem>? Template { get; set; }
    [Parameter] public RenderFragment<TItem>? TooltipTextContent { get; set; }
    [Parameter] public bool DisabledDefaultTooltip { get; set; }
    [Parameter] public SortDirection DefaultSortDirection { get; set; } = SortDirection.Ascending;
    [Parameter] public bool IsDefaultSort { get; set; }
    [Parameter] public Alignment TextAlignment { get; set; }
    [Parameter] public string? Width { get; set; }

    /// <summary>The member path PropertyExpression reads ("Number", "Tiers.Name"), empty without one.</summary>
    public string PropertyName { get; private set; } = "";

    /// <summary>The type of that member (object without a PropertyExpression).</summary>
    public Type DataType { get; private set; } = typeof(object);

    public object? GetValue(TItem item)
    {
        if (_getter is null || item is null)
        {
            return null;
        }

        try
        {
            return _getter(item);
        }
        catch (NullReferenceException)
        {
            return null;
        }
    }

    protected override void OnInitialized() => Grid?.AddColumn(this);

    protected override void OnParametersSet()
    {
        if (PropertyExpression is null || ReferenceEquals(PropertyExpression, _compiledExpression))
        {
            return;
        }

        _compiledExpression = PropertyExpression;
        _getter = PropertyExpression.Compile();
        var body = PropertyExpression.Body is UnaryExpression { NodeType: ExpressionType.Convert or ExpressionType.ConvertChecked } convert
            ? convert.Operand
            : PropertyExpression.Body;
        DataType = body.Type;
        var names = new Stack<string>();
        while (body is MemberExpression member)
        {
            names.Push(member.Member.Name);
            body = member.Expression!;
        }

        PropertyName = string.Join('.', names);
    }

    public void Dispose() => Grid?.RemoveColumn(this);
}
