using Discovery.BusinessLogic.Attributes;

namespace Discovery.BusinessLogic.Models.CreditCard;

/// <summary>
/// The payment card registered for the account (masked number, expiry date) and the consent the
/// user gives before registering a new one.
/// </summary>
public class CreditCardModel
{
    private const string ResourceQualifiedName = "Discovery.Client.Components.CreditCard.CreditCardUpdateModule";

    public string? Number { get; set; }
    public string? ExpirationDate { get; set; }

    /// <summary>
    /// Must be checked (true) to register a new card.
    /// </summary>
    [LocalizedRequired("ConsentRequired", ResourceQualifiedName)]
    public bool Consent { get; set; }
}
