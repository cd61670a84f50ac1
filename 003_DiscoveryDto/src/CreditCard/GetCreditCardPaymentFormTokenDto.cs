namespace Discovery.Dto.CreditCard;

/// <summary>
/// Request for a form token to pay a bill (or one instalment of it) by card.
/// </summary>
public class GetCreditCardPaymentFormTokenDto
{
    public string? Email { get; set; }
    public string? PcfCode { get; set; }
    public decimal Amount { get; set; }
    public string? BillNumber { get; set; }
    public int DueIndex { get; set; }
}
