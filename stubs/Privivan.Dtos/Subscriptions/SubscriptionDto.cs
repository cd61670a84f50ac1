// Replaces SubscriptionDto of the maker's SubscriptionsDtos contract library.
namespace SubscriptionsDtos;

/// <summary>
/// One subscription of a contact. Category and Code identify it; the API's excludedCodes filter
/// names a subscription as "{Category}_{Code}".
/// </summary>
public class SubscriptionDto
{
    public SubscriptionCategory Category { get; set; }
    public string? Code { get; set; }
    public string? Label { get; set; }
    public bool IsSubscribed { get; set; }
}
