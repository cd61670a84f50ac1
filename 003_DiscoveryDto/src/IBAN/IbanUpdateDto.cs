namespace Discovery.Dto.IBAN;

/// <summary>
/// New bank details of the account, with the user who changes them.
/// </summary>
public class IbanUpdateDto
{
    public string? Iban { get; set; }
    public string? Bic { get; set; }
    public string? PcfCode { get; set; }
    public string? UserEmail { get; set; }
    public string? UserName { get; set; }
}
