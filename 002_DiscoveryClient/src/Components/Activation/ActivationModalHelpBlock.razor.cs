/*
 * Renders a static help box for the activation modal: a bordered container with a heading row
 * (icon plus localized title), a vertical spacer, then a paragraph of localized help text. Nothing
 * depends on state or parameters, so every render produces the same tree for the current culture.
 */
using Discovery.Client.Components.Spacers;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Components.Activation;

public class ActivationModalHelpBlock : ComponentBase
{
    [Inject]
    private IStringLocalizer<ActivationModule> Loc { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "help-border");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "hb-fist-line");

        builder.OpenComponent<IconComponent>(4);
        builder.AddAttribute(5, "Icon", (Icons)81);
        builder.AddAttribute(6, "IconStyle", (IconStyle)4);
        builder.CloseComponent();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "hb-title");
        builder.AddContent(9, Loc["ActivationModalNeedHelp"].Value);
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenComponent<Spacer2>(10);
        builder.AddAttribute(11, "Vertical", true);
        builder.CloseComponent();

        builder.OpenElement(12, "p");
        // The detail resource is wrapped in MarkupString so any HTML inside the localized value is
        // rendered as markup instead of escaped text.
        builder.AddContent(13, new MarkupString(Loc["ActivationModalNeedHelpDetail"].Value));
        builder.CloseElement();

        builder.CloseElement();
    }
}
