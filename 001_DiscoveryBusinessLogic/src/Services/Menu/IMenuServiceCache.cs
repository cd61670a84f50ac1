using System.Diagnostics.CodeAnalysis;

namespace Discovery.BusinessLogic.Services.Menu;

/// <summary>
/// Collapsed state of the menu groups, kept per PCF code for the app's lifetime.
/// </summary>
public interface IMenuServiceCache
{
    bool TryAddOrUpdateValue(string cpfCode, MenuItemState model);

    bool TryGetValue(string PcfCode, [MaybeNullWhen(false)] out List<MenuItemState> models);
}
