// Replaces the maker's UI kit: a switch between two labelled choices.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Privivan.Blazor.Components.ToggleSwitches;

/// <summary>
/// Two buttons, DisableText (Value false) and ActiveText (Value true); the one matching Value is
/// marked "active", and choosing the other raises ValueChanged.
/// </summary>
public class ToggleSwitchText : ComponentBase
{
    [Parameter] public string? DisableText { get; set; }
    [Parameter] public string? ActiveText { get; set; }
    [Parameter] public bool Value { get; set; }
    [Parameter] public EventCallback<bool> ValueChanged { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "toggle-switch-text");
        AddChoice(builder, 2, DisableText, false);
        AddChoice(builder, 3, ActiveText, true);
        builder.CloseElement();
    }

    private void AddChoice(RenderTreeBuilder builder, int sequence, string? text, bool value)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", Value == value ? "choice active" : "choice");
        builder.AddAttribute(3, "aria-pressed", Value == value ? "true" : "false");
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChooseAsync(value)));
        builder.AddContent(5, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    private async Task ChooseAsync(bool value)
    {
        if (Value == value)
        {
            return;
        }

        Value = value;
        await ValueChanged.InvokeAsync(value);
    }
}
