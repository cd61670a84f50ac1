/*
 * Collapsed state of one named menu entry, cached per code by MenuServiceCache.
 */
namespace Discovery.BusinessLogic.Services.Menu;

public class MenuItemState
{
    public string MenuName { get; init; }

    public bool IsCollapsed { get; set; }
}
