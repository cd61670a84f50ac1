// Replaces SubscriptionSaveResultDto of the maker's SubscriptionsDtos contract library.
namespace SubscriptionsDtos;

/// <summary>Answer to a subscription save; a saved request still needs Success to be true.</summary>
public class SubscriptionSaveResultDto
{
    public bool Success { get; set; }
}
