namespace Discovery.Dto.Bill;

/// <summary>
/// Request to change the payment mode of the account: who asks and the phone number to call back.
/// </summary>
public class ChangePaymentModeDto
{
    public bool IsAdmin { get; set; }
    public string? PcfCode { get; set; }
    public string? Phone { get; set; }
    public string? UserEmail { get; set; }
    public string? UserFirstName { get; set; }
    public string? UserLastName { get; set; }
}
