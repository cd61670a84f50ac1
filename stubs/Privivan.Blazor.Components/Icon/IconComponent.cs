// Replaces the maker's UI kit: an icon that can be clicked.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Privivan.Blazor.Components.Icon;

/// <summary>
/// A div "icon icon-{size} icon-{style}" holding the icon's svg. A disabled icon ignores clicks.
/// DisabledHoverStyle and DisabledAtiveStyle add the classes that turn off the hover and active looks.
/// A clickable icon keeps its click: it does not reach the element around it (a grid row is not selected by it).
/// </summary>
public class IconComponent : ComponentBase
{
    [Parameter] public Icons Icon { get; set; }
    [Parameter] public IconStyle IconStyle { get; set; }
    [Parameter] public IconSize Size { get; set; }
    [Parameter] public EventCallback OnClick { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public bool DisabledHoverStyle { get; set; }
    [Parameter] public bool DisabledAtiveStyle { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "class", Css.Join("icon", AdditionalAttributes, $"icon-{Css.Of(Size)}", $"icon-{Css.Of(IconStyle)}",
            OnClick.HasDelegate ? "clickable" : null, Disabled ? "disabled" : null,
            DisabledHoverStyle ? "no-hover" : null, DisabledAtiveStyle ? "no-active" : null));
        if (OnClick.HasDelegate)
        {
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClickAsync));
            builder.AddEventStopPropagationAttribute(4, "onclick", true);
        }

        builder.AddContent(5, IconsManager.GetSvg(Icon));
        builder.CloseElement();
    }

    private Task ClickAsync(MouseEventArgs args) => Disabled ? Task.CompletedTask : OnClick.InvokeAsync();
}
