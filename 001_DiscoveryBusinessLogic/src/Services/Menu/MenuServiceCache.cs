/*
 * Keeps, for each code, a list of menu entries with their collapsed flags in an in-memory
 * concurrent dictionary. Entries are matched by MenuName, so adding through this method keeps each
 * name at most once per code.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;

namespace Discovery.BusinessLogic.Services.Menu;

public class MenuServiceCache : IMenuServiceCache
{
    private readonly ConcurrentDictionary<string, List<MenuItemState>> _cache = new();

    public bool TryAddOrUpdateValue(string cpfCode, MenuItemState model)
    {
        bool state;
        // Example: with A holding [Billing: false], calling (A, Billing true) flips the stored
        // item to true, (A, Support) appends it, and (B, …) creates a new list. All three return
        // true.
        if (_cache.TryGetValue(cpfCode, out var items))
        {
            if (items.Any(menuItem => menuItem.MenuName == model.MenuName))
            {
                var itemToUpdate = items.FirstOrDefault(menuItem => menuItem.MenuName == model.MenuName);

                if (itemToUpdate != null)
                {
                    itemToUpdate.IsCollapsed = model.IsCollapsed;
                    state = true;
                }
                else
                {
                    state = false;
                }
            }
            else
            {
                items.Add(model);
                state = true;
            }
        }
        else
        {
            // TryAdd returns false if another caller added this code between the lookup and here.
            // In that case the model is not stored.
            state = _cache.TryAdd(cpfCode, new List<MenuItemState>
            {
                model
            });
        }

        return state;
    }

    public bool TryGetValue(string PcfCode, [MaybeNullWhen(false)] out List<MenuItemState> models)
        => _cache.TryGetValue(PcfCode, out models);


}
