/*
 * Shares values across the whole process through one static dictionary keyed by string. Set stores
 * or overwrites a value, then passes the key to SetCallBack. Refresh invokes every action added
 * with Register. Get returns null for an absent key, and Get<T> returns the type's default when
 * the value is missing or of another type.
 */
namespace Discovery.BusinessLogic;

/// <summary>
/// Classe statique qui permet de partager des datas
/// </summary>
public static class ViewBag {
    private static readonly Dictionary<string, object> _bag = new();

    /// <returns>true si la valeur existe</returns>
    public static bool Has(string key) => _bag.ContainsKey(key);

    public static object Get(string key) => _bag.TryGetValue(key, out object value) ? value : null;

    public static T Get<T>(string key) => Get(key) is T ? (T)Get(key) : default(T);

    public static void Set(string key, object value) {
        _bag[key] = value;
        SetCallBack?.Invoke(key);
    }

    public static bool Is<T>(string key) => Get(key) is T;

    public static void Remove(string key) => _bag.Remove(key);

    public static void Clear() => _bag.Clear();

    private static Action _refresh;

    public static void Refresh() => _refresh?.Invoke();

    /// <summary>
    /// Handlers combine into one multicast delegate, so registering the same action twice makes
    /// Refresh call it twice.
    /// </summary>
    public static void Register(Action refreshAction) => _refresh += refreshAction;
    public static void Unregister(Action refreshAction) => _refresh -= refreshAction;

    public static Action<string> SetCallBack;
}
