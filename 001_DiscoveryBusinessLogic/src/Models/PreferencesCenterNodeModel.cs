using SubscriptionsDtos;

namespace Discovery.BusinessLogic.Models;

/// <summary>
/// One subscription of the preferences centre, identified by its category and code.
/// </summary>
public class PreferencesCenterNodeModel
{
    /// <summary>
    /// "{Category}_{Code}", unique across the page.
    /// </summary>
    public string Id => $"{Category}_{Code}";

    public SubscriptionCategory Category { get; set; }
    public string? Code { get; set; }
    public string? Label { get; set; }

    /// <summary>
    /// True when the contact is subscribed.
    /// </summary>
    public bool IsActive { get; set; }
}
