// Replaces the ParentViewModel component of the maker's MVVM library.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace ZalnoMex.Blazor.MVVM;

/// <summary>
/// Cascades <see cref="Value"/> to the views inside it: each view's view model gets it as
/// <see cref="IViewModel{TModel}.Parent"/> and so appears in its ChildrenViewModels.
/// </summary>
public class ParentViewModel : ComponentBase
{
    internal const string CascadingName = "ZalnoMex.Blazor.MVVM.ParentViewModel";

    [Parameter]
    public IViewModel<object>? Value { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<IViewModel<object>?>>(0);
        builder.AddComponentParameter(1, nameof(CascadingValue<object>.Name), CascadingName);
        builder.AddComponentParameter(2, nameof(CascadingValue<object>.Value), Value);
        builder.AddComponentParameter(3, nameof(CascadingValue<object>.ChildContent), ChildContent);
        builder.CloseComponent();
    }
}
