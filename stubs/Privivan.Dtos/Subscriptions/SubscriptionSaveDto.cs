// Replaces the subscription save DTO of the maker's SubscriptionsDtos contract library.
namespace SubscriptionsDtos;

/// <summary>One subscription choice of a contact, saved on behalf of a user.</summary>
public class SubscriptionSaveDto
{
    public int ContactId { get; set; }
    public string? UserId { get; set; }
    public SubscriptionCategory Category { get; set; }
    public string? Code { get; set; }
    public bool IsSubscribed { get; set; }
}
