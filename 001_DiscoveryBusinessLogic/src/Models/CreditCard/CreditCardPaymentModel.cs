using Discovery.BusinessLogic.Attributes;

namespace Discovery.BusinessLogic.Models.CreditCard;

/// <summary>
/// Consent the user gives before paying a bill by card.
/// </summary>
public class CreditCardPaymentModel
{
    private const string ResourceQualifiedName = "Discovery.Client.Components.CreditCard.CreditCardPaymentModule";

    /// <summary>
    /// Must be checked (true) to pay.
    /// </summary>
    [LocalizedRequired("ConsentRequired", ResourceQualifiedName)]
    public bool Consent { get; set; }
}
