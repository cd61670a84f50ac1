namespace Discovery.BusinessLogic.Models;

/// <summary>
/// One line of a collapsible list, shown under the heading of its group.
/// </summary>
public class CollapsibleListItem
{
    public string GroupName { get; set; }
    public string Value { get; set; }
}
