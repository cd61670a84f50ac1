// Replaces the maker's UI kit: the colour/variant of an icon (a css class).
namespace Privivan.Blazor.Components.Icon;

public enum IconStyle
{
    Default, Primary, Primary_30, Secondary, Light, Dark, Gray, Grey, White, Blanc, BrownDark, Red, Success, Warning,
    Error, Danger, Info, Disabled, Desactivate, Checked, Highlighted, Themed, Filled, Outlined, Regular, Solid, Duotone,
    cta_text,
}
