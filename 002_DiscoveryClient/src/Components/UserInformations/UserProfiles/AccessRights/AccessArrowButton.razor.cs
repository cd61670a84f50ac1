/*
 * Renders the chosen icon's SVG inside a div whose class combines "access-arrow", the lowercased
 * icon style and any class passed by the caller. For example, IconStyle.Filled with class="left"
 * gives "access-arrow filled left".
 */
using Discovery.Client.Extensions;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Discovery.Client.Components.UserInformations.UserProfiles.AccessRights;
public class AccessArrowButton : ComponentBase
{
    [Parameter]
    public Icons Icon { get; set; }

    private string _directionClass =>
        AdditionalAttributes.GetAttribute("class", string.Empty);

    private string _styleClass =>
        IconStyle.ToString()?.ToLower() ?? "";

    [Parameter] public IconStyle IconStyle { get; set; } = IconStyle.Filled;

    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object> AdditionalAttributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // Only the captured "class" attribute reaches the div; other unmatched attributes are
        // captured but not rendered.
        builder.AddAttribute(1, "class", "access-arrow " + _styleClass + " " + _directionClass);
        builder.AddContent(2, IconsManager.GetSvg(Icon));
        builder.CloseElement();
    }
}
