namespace Discovery.Dto.Bill;

/// <summary>
/// A credit note of the client account.
/// </summary>
public class CreditDto
{
    public string? Number { get; set; }
    public DateTime DateUtc { get; set; }
    public decimal AmountAllTaxes { get; set; }
    public TypologyDto Typology { get; set; }

    /// <summary>
    /// Link to the credit's document; IsValidLink tells whether it can be downloaded.
    /// </summary>
    public string? DocumentLink { get; set; }
    public bool IsValidLink { get; set; }
}
