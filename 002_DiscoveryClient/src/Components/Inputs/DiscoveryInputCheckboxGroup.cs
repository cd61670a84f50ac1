using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Discovery.Client.Components.Inputs;

/// <summary>
/// Links a parent checkbox to its child checkboxes: the parent pushes its value to the children,
/// and the children's values give the parent its checked, unchecked or partial state.
/// </summary>
public class DiscoveryInputCheckboxGroup : ComponentBase
{
    private readonly List<DiscoveryInputCheckbox> _children = new();
    private DiscoveryInputCheckbox? _parent;

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    public event Action<bool>? ParentChanged;

    public void SetParent(DiscoveryInputCheckbox parent)
    {
        _parent = parent;
        OnChildChanged();
    }

    public void AddChild(DiscoveryInputCheckbox child)
    {
        _children.Add(child);
        OnChildChanged();
    }

    public void OnParentChanged(bool value)
    {
        ParentChanged?.Invoke(value);
    }

    public void OnChildChanged()
    {
        _parent?.SubsetChanged(_children.Select(c => c.Value).ToList());
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<DiscoveryInputCheckboxGroup>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "IsFixed", true);
        builder.AddAttribute(3, "ChildContent", ChildContent);
        builder.CloseComponent();
    }
}
