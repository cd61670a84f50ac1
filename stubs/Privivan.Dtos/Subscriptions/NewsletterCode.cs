// Replaces NewsletterCode of the maker's SubscriptionsDtos contract library.
namespace SubscriptionsDtos;

/// <summary>Codes of the <see cref="SubscriptionCategory.Newsletter"/> subscriptions that the portal names.</summary>
public enum NewsletterCode
{
    Autre,
    Supprime
}
