namespace Discovery.Dto.Enumerations;

/// <summary>
/// Side of a box where an element (a scroll bar) sits.
/// </summary>
public enum Positions
{
    left,
    right,
    top,
    bottom
}
