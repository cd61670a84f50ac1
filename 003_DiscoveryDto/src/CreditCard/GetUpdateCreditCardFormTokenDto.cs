namespace Discovery.Dto.CreditCard;

/// <summary>
/// Request for a form token to register a new payment card.
/// </summary>
public class GetUpdateCreditCardFormTokenDto
{
    public string? Email { get; set; }
    public string? PcfCode { get; set; }
}
