// Replaces the maker's UI kit: an on/off switch.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Privivan.Blazor.Components.ToggleSwitches;

/// <summary>A check box styled as a switch; a change raises ValueChanged with the new value.</summary>
public class ToggleSwitch : ComponentBase
{
    private bool _value;

    /// <summary>A caller may also set it from code (through a reference): the switch then shows it at once.</summary>
    [Parameter] public bool Value { get => _value; set { if (_value != value) { _value = value; _ = InvokeAsync(StateHasChanged); } } }
    [Parameter] public EventCallback<bool> ValueChanged { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "label");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "class", Css.Join("toggle-switch", AdditionalAttributes, Value ? "checked" : null));
        builder.OpenElement(3, "input");
        builder.AddAttribute(4, "type", "checkbox");
        builder.AddAttribute(5, "checked", Value);
        builder.AddAttribute(6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, ChangeAsync));
        builder.CloseElement();
        builder.OpenElement(7, "span");
        builder.AddAttribute(8, "class", "slider");
        builder.CloseElement();
        builder.CloseElement();
    }

    private async Task ChangeAsync(ChangeEventArgs args)
    {
        Value = args.Value is true || bool.TryParse(args.Value?.ToString(), out var on) && on;
        await ValueChanged.InvokeAsync(Value);
    }
}
