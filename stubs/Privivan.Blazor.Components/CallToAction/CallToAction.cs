// Replaces the maker's UI kit: a call-to-action button or link.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Privivan.Blazor.Components.Icon;

namespace Privivan.Blazor.Components.CallToAction;

/// <summary>
/// An &lt;a&gt; when an href is passed (or CtaType.Href / ButtonLink), else a &lt;button&gt;, with the
/// classes "cta cta-{style} cta-{size} cta-{type}". The icon sits before the text for Before/Left,
/// after it for After/Right, on both sides for Both; Reversed swaps the sides. ArrowCta adds an arrow
/// that shows DisplayArrow; a click flips DisplayArrow (raising DisplayArrowChanged), and with
/// AllowBlur losing the focus closes it. A disabled button ignores clicks.
/// </summary>
public class CallToAction : ComponentBase
{
    [Parameter] public string? CtaText { get; set; }
    [Parameter] public CtaStyle? CtaStyle { get; set; }
    [Parameter] public CtaSize CtaSize { get; set; }
    [Parameter] public CtaType CtaType { get; set; }
    [Parameter] public Icons? CtaIcon { get; set; }
    [Parameter] public IconStyle? CtaIconColor { get; set; }
    [Parameter] public IconSize? CtaIconSize { get; set; }
    [Parameter] public CtaIconPosition CtaIconPosition { get; set; }
    [Parameter] public bool Reversed { get; set; }
    [Parameter] public bool ButtonLink { get; set; }
    [Parameter] public bool DisabledHoverStyle { get; set; }
    [Parameter] public bool ArrowCta { get; set; }
    [Parameter] public IconStyle CtaArrowColor { get; set; }
    [Parameter] public bool AllowBlur { get; set; } = true;
    [Parameter] public bool DisplayArrow { get; set; }
    [Parameter] public EventCallback<bool> DisplayArrowChanged { get; set; }
    [Parameter] public EventCallback OnClick { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    private bool Disabled => AdditionalAttributes?.TryGetValue("disabled", out var value) == true && value is true or "true" or "disabled";

    private bool IsLink => ButtonLink || CtaType == CtaType.Href || AdditionalAttributes?.ContainsKey("href") == true;

    /// <summary>Closes the arrow (DisplayArrow false) and tells the caller.</summary>
    public async Task CloseArrowCta()
    {
        if (DisplayArrow)
        {
            DisplayArrow = false;
            await DisplayArrowChanged.InvokeAsync(false);
            StateHasChanged();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var iconFirst = CtaIconPosition is CtaIconPosition.Before or CtaIconPosition.Left or CtaIconPosition.Both;
        var iconLast = CtaIconPosition is CtaIconPosition.After or CtaIconPosition.Right or CtaIconPosition.Both;
        if (Reversed && CtaIconPosition != CtaIconPosition.Both)
        {
            (iconFirst, iconLast) = (iconLast, iconFirst);
        }

        builder.OpenElement(0, IsLink ? "a" : "button");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "class", Css.Join("cta", AdditionalAttributes,
            CtaStyle is { } style ? $"cta-{Css.Of(style)}" : null, $"cta-{Css.Of(CtaSize)}", $"cta-{Css.Of(CtaType)}",
            Reversed ? "reversed" : null, DisabledHoverStyle ? "no-hover" : null, ArrowCta && DisplayArrow ? "open" : null,
            Disabled ? "disabled" : null));
        if (!IsLink)
        {
            builder.AddAttribute(3, "type", "button");
        }

        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClickAsync));
        if (ArrowCta && AllowBlur)
        {
            builder.AddAttribute(5, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, CloseArrowCta));
        }

        if (CtaIcon is { } icon && iconFirst)
        {
            AddIcon(builder, 6, icon);
        }

        if (!string.IsNullOrEmpty(CtaText))
        {
            builder.OpenElement(7, "span");
            builder.AddAttribute(8, "class", "cta-text");
            builder.AddContent(9, CtaText);
            builder.CloseElement();
        }

        if (CtaIcon is { } lastIcon && (iconLast || !iconFirst))
        {
            AddIcon(builder, 10, lastIcon);
        }

        if (ArrowCta)
        {
            builder.OpenComponent<IconComponent>(11);
            builder.AddAttribute(12, "Icon", DisplayArrow ? Icons.KeyboardArrowUp : Icons.KeyboardArrowDown);
            builder.AddAttribute(13, "IconStyle", CtaArrowColor);
            builder.AddAttribute(14, "class", "cta-arrow");
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    private void AddIcon(RenderTreeBuilder builder, int sequence, Icons icon)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<IconComponent>(0);
        builder.AddAttribute(1, "Icon", icon);
        builder.AddAttribute(2, "IconStyle", CtaIconColor ?? IconStyle.Default);
        builder.AddAttribute(3, "Size", CtaIconSize ?? IconSize.Default);
        builder.AddAttribute(4, "class", "cta-icon");
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private async Task ClickAsync(MouseEventArgs args)
    {
        if (Disabled)
        {
            return;
        }

        if (ArrowCta)
        {
            DisplayArrow = !DisplayArrow;
            await DisplayArrowChanged.InvokeAsync(DisplayArrow);
        }

        await OnClick.InvokeAsync();
    }
}
