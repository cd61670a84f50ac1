namespace Discovery.Dto.Bill;

/// <summary>
/// One instalment of a bill paid by bank schedule. Number is the instalment's index as text.
/// </summary>
public class BillScheduleDto
{
    public string[]? ArticleCodes { get; set; }
    public decimal AmountAllTaxes { get; set; }
    public DateTime DateUtc { get; set; }
    public string[]? LicenceNumbers { get; set; }
    public string? Number { get; set; }
    public PaymentModeDto PaymentMode { get; set; }
    public PaymentStatusDto StatusBill { get; set; }
}
