// Replaces the maker's UI kit: the text alignment of a data grid column.
namespace Privivan.Blazor.Components;

public enum Alignment
{
    Left,
    Center,
    Right,
}
