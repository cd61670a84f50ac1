// Replaces the maker's UI kit: a filter panel with "apply" and "clear" buttons.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Privivan.Blazor.Components;

/// <summary>Shows ChildContent (the filter inputs) and two buttons that raise OnApply and OnClean.</summary>
public class DataGridFilter : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public EventCallback OnApply { get; set; }
    [Parameter] public EventCallback OnClean { get; set; }
    private const string ApplyLabel = "OK";
    private const string CleanLabel = "✕";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "datagrid-filter");
        builder.AddContent(2, ChildContent);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "datagrid-filter-actions");
        builder.OpenElement(5, "button");
        builder.AddAttribute(6, "type", "button");
        builder.AddAttribute(7, "class", "cta cta-secondary");
        builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClean.InvokeAsync()));
        builder.AddContent(9, CleanLabel);
        builder.CloseElement();
        builder.OpenElement(10, "button");
        builder.AddAttribute(11, "type", "button");
        builder.AddAttribute(12, "class", "cta cta-primary");
        builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnApply.InvokeAsync()));
        builder.AddContent(14, ApplyLabel);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
