namespace Discovery.Dto.IBAN;

/// <summary>
/// The bank details (RIB) of the account.
/// </summary>
public class IbanDto
{
    public string? Iban { get; set; }
    public string? Bic { get; set; }
    public DateTime? DateCreation { get; set; }
}
