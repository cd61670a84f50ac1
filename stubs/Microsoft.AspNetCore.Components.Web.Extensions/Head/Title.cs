// Replaces Title of the old preview package Microsoft.AspNetCore.Components.Web.Extensions (Head).
using Microsoft.AspNetCore.Components.Rendering;

namespace Microsoft.AspNetCore.Components.Web.Extensions.Head;

/// <summary>Sets the document title through the framework's PageTitle (needs a HeadOutlet).</summary>
public class Title : ComponentBase
{
    [Parameter]
    public string? Value { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddComponentParameter(1, nameof(PageTitle.ChildContent), (RenderFragment)(content => content.AddContent(0, Value)));
        builder.CloseComponent();
    }
}
