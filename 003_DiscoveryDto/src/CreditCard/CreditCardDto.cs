namespace Discovery.Dto.CreditCard;

/// <summary>
/// The payment card registered for the account: masked number and expiry date.
/// </summary>
public class CreditCardDto
{
    public string? Number { get; set; }
    public string? ExpirationDate { get; set; }
}
