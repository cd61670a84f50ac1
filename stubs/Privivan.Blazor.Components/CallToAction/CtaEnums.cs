// Replaces the maker's UI kit: the size, style, kind and icon position of a call-to-action button.
namespace Privivan.Blazor.Components.CallToAction;

public enum CtaSize
{
    Default, Smallest, XSmall, Small, SemiSmall, Medium, MediumButton, Large, Block, Auto, s, m, M, l,
}

public enum CtaStyle
{
    Primary, PrimaryButton, Primary_2, Secondary, SecondaryButton, Tertiary, Black, Dark, Danger, Line, Link, Outline,
    Rounded, Text, Toggle, Transparent, cta,
}

public enum CtaType
{
    Button, Href, Link, Light, Outline, PrimaryText, Secondary, Arrow, Clickable, Icon, InText, Navigation, ShowTooltip,
}

public enum CtaIconPosition
{
    Before, After, Left, Right, Both,
}
