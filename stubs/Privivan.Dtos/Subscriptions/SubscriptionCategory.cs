// Replaces SubscriptionCategory of the maker's SubscriptionsDtos contract library.
namespace SubscriptionsDtos;

/// <summary>Group a subscription belongs to in the preferences center.</summary>
public enum SubscriptionCategory
{
    Newsletter,
    Formation,
    DeliveryNotification
}
