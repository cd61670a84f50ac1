namespace Discovery.BusinessLogic.Models;

/// <summary>
/// One line of a collapsible list, shown under the heading of its group.
/// </summary>
public class CollapsibleListItem
{
    public string GroupName { get; set; }
    public string Value { get; set; }

    /// <summary>
    /// A further text of the line, that single-item messages may read; empty unless the caller sets it.
    /// </summary>
    public string InactiveText { get; set; } = string.Empty;
}
