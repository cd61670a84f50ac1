// Replaces the maker's UI kit: the size of an icon (a css class).
namespace Privivan.Blazor.Components.Icon;

public enum IconSize
{
    Default, Small, Medium, Large, XLarge, Regular, S, m, X1, I20X20, iconSize22,
}
