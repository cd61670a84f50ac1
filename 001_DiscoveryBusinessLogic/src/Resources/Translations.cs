namespace Discovery.BusinessLogic.Resources;

/// <summary>
/// Strongly typed access to Translations.resx (texts of the BusinessLogic services).
/// </summary>
public class Translations
{
    private static global::System.Resources.ResourceManager? _resourceManager;

    internal Translations()
    {
    }

    public static global::System.Resources.ResourceManager ResourceManager
        => _resourceManager ??= new global::System.Resources.ResourceManager("Discovery.BusinessLogic.Resources.Translations", typeof(Translations).Assembly);

    public static global::System.Globalization.CultureInfo? Culture { get; set; }

    /// <summary>
    /// Title of the message shown when the account has no tier.
    /// </summary>
    public static string TiersService_EmptyTiers_Title => ResourceManager.GetString(nameof(TiersService_EmptyTiers_Title), Culture)!;

    /// <summary>
    /// Message shown when the account has no tier.
    /// </summary>
    public static string TiersService_EmptyTiers_Message => ResourceManager.GetString(nameof(TiersService_EmptyTiers_Message), Culture)!;
}
