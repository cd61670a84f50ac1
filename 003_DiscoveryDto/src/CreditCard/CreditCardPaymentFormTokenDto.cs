namespace Discovery.Dto.CreditCard;

/// <summary>
/// Form token of the card payment form.
/// </summary>
public class CreditCardPaymentFormTokenDto
{
    public string? FormToken { get; set; }
}
