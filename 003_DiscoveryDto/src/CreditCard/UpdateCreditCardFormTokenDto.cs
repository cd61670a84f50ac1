namespace Discovery.Dto.CreditCard;

/// <summary>
/// Form token of the card registration form.
/// </summary>
public class UpdateCreditCardFormTokenDto
{
    public string? FormToken { get; set; }
}
