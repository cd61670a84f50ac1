// Replaces the maker's UI kit: a tooltip shown over an anchor, on hover or on click.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Privivan.Blazor.Components;

public enum TooltipMode
{
    Hover,
    Click,
}

public enum TooltipPosition
{
    Top,
    Bottom,
}

/// <summary>
/// Renders the anchor and, while open, the content beside it. TooltipAnchor receives whether the
/// tooltip is open. In Click mode a click on the anchor toggles TooltipClickedContent (or
/// TooltipContent); hovering still shows TooltipContent. AllowSingleTooltip closes the other open
/// tooltip of the same container when this one opens.
/// </summary>
public class Tooltip : ComponentBase
{
    private static readonly Dictionary<string, Tooltip> OpenByContainer = new();

    private bool _hovered;
    private bool _clicked;

    [Parameter] public RenderFragment<bool>? TooltipAnchor { get; set; }
    [Parameter] public RenderFragment? TooltipContent { get; set; }
    [Parameter] public RenderFragment? TooltipClickedContent { get; set; }
    [Parameter] public string? ContainerId { get; set; }
    [Parameter] public TooltipMode Mode { get; set; } = TooltipMode.Hover;
    [Parameter] public TooltipPosition Position { get; set; } = TooltipPosition.Top;
    [Parameter] public bool CanShow { get; set; } = true;
    [Parameter] public bool AllowSingleTooltip { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    private bool IsOpen => CanShow && (_clicked || _hovered);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "class", Css.Join("tooltip-container", AdditionalAttributes, IsOpen ? "open" : null));
        builder.AddAttribute(3, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, () => _hovered = true));
        builder.AddAttribute(4, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, () => _hovered = false));
        if (Mode == TooltipMode.Click)
        {
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleClicked));
        }

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "tooltip-anchor");
        builder.AddContent(8, TooltipAnchor?.Invoke(IsOpen));
        builder.CloseElement();

        var content = _clicked && TooltipClickedContent is not null ? TooltipClickedContent : _hovered ? TooltipContent : null;
        if (CanShow && content is not null)
        {
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", $"tooltip-content tooltip-{Position.ToString().ToLowerInvariant()}");
            builder.AddAttribute(11, "role", "tooltip");
            builder.AddContent(12, content);
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private void ToggleClicked()
    {
        _clicked = !_clicked;
        if (!AllowSingleTooltip || ContainerId is null)
        {
            return;
        }

        lock (OpenByContainer)
        {
            if (_clicked)
            {
                if (OpenByContainer.TryGetValue(ContainerId, out var other) && other != this)
                {
                    other.Close();
                }

                OpenByContainer[ContainerId] = this;
            }
            else if (OpenByContainer.TryGetValue(ContainerId, out var open) && open == this)
            {
                OpenByContainer.Remove(ContainerId);
            }
        }
    }

    private void Close()
    {
        _clicked = false;
        _ = InvokeAsync(StateHasChanged);
    }
}
