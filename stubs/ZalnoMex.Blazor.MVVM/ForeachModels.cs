// Replaces the ForeachModels component of the maker's MVVM library.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace ZalnoMex.Blazor.MVVM;

/// <summary>
/// Renders <see cref="Template"/> once per model of the enclosing <see cref="ParentViewModel"/>'s
/// view model (which must be a list of <typeparamref name="TModel"/>).
/// </summary>
public class ForeachModels<TModel> : ComponentBase
{
    [CascadingParameter(Name = ParentViewModel.CascadingName)]
    private IViewModel<object>? Parent { get; set; }

    [Parameter]
    public RenderFragment<TModel>? Template { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Template is null || Parent is not IEnumerable<TModel> models)
        {
            return;
        }
        foreach (var model in models)
        {
            builder.AddContent(0, Template(model));
        }
    }
}
