namespace Discovery.Dto.Bill;

/// <summary>
/// A bill of the client account, with its instalments when it is paid by bank schedule.
/// </summary>
public class BillDto
{
    public string[]? ArticleCodes { get; set; }
    public decimal AmountAllTaxes { get; set; }
    public List<BillScheduleDto> BillSchedules { get; set; } = new();
    public DateTime DateUtc { get; set; }
    public string[]? LicenceNumbers { get; set; }
    public string? Number { get; set; }
    public PaymentModeDto PaymentMode { get; set; }
    public PaymentStatusDto StatusBill { get; set; }

    /// <summary>
    /// Link to the bill's document; IsValidLink tells whether it can be downloaded.
    /// </summary>
    public string? DocumentLink { get; set; }
    public bool IsValidLink { get; set; }
    public TypologyDto Typology { get; set; }
}
