using System.Collections.Concurrent;
using System.Reflection;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging.Abstractions;

namespace Discovery.BusinessLogic.Helper;

/// <summary>
/// Translations for code that has no injected IStringLocalizer (services, attributes, static
/// helpers). A resource is named like the localizers name it: either a full type name
/// ("Discovery.Client.Components.X") or a name relative to the application assembly
/// ("Errors.Errors"). A key without a translation comes back as the key itself.
/// </summary>
public static class StringLocalizerProvider
{
    private static readonly ConcurrentDictionary<string, IStringLocalizer> _localizers = new();

    private static readonly Lazy<IStringLocalizerFactory> _factory = new(() =>
        new ResourceManagerStringLocalizerFactory(Microsoft.Extensions.Options.Options.Create(new LocalizationOptions()), NullLoggerFactory.Instance));

    /// <summary>
    /// The application assembly, which holds the resources: the client in the browser.
    /// </summary>
    private static string Location => (Assembly.GetEntryAssembly() ?? typeof(StringLocalizerProvider).Assembly).GetName().Name!;

    public static string GetTranslation(string key, string resourceQualifiedName)
    {
        if (string.IsNullOrEmpty(key))
        {
            return key;
        }

        try
        {
            var localizer = _localizers.GetOrAdd(resourceQualifiedName ?? string.Empty, name => _factory.Value.Create(name, Location));
            return localizer[key].Value;
        }
        catch
        {
            // A resource set that cannot be read leaves the key as its own text.
            return key;
        }
    }
}
