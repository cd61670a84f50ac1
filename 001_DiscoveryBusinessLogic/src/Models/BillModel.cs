using System.Globalization;
using Discovery.Dto.Bill;

namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A bill, or one instalment of a bill paid by bank schedule (IsBankSchedule; Number is then the
/// parent bill's number and DueIndex the instalment's index).
/// </summary>
public class BillModel
{
    public string[] ArticleCodes { get; set; } = Array.Empty<string>();
    public decimal AmountAllTaxes { get; set; }

    /// <summary>
    /// Amount with two decimals and the euro sign, in the current culture (e.g. "1 234,50 €").
    /// </summary>
    public string StringAmountAllTaxes => $"{AmountAllTaxes.ToString("N2", CultureInfo.CurrentCulture)} €";

    public List<BillModel> BillSchedules { get; set; } = new();
    public DateTime DateLocal { get; set; }
    public string[] LicenceNumbers { get; set; } = Array.Empty<string>();
    public string? Number { get; set; }
    public PaymentModeDto PaymentMode { get; set; }
    public PaymentStatusDto StatusBill { get; set; }
    /// <summary>
    /// What the bills list's filters hold (its FilterContext&lt;BillModel&gt;), not bill data.
    /// </summary>
    public string? StatusBillAsString { get; set; }
    public string? PaymentModeAsString { get; set; }
    public string? TypologyAsString { get; set; }
    public string? FilterAmountAllTaxes { get; set; }
    public DateTime StartDateLocal { get; set; }
    public DateTime EndDateLocal { get; set; }
    public TypologyDto Typology { get; set; }
    public bool IsBankSchedule { get; set; }

    /// <summary>
    /// Selection state in the bills list.
    /// </summary>
    public bool Selected { get; set; }
    public int DueIndex { get; set; }

    public string DownloadLink { get; set; } = string.Empty;
    public bool HasDownloadLink { get; set; }

    /// <summary>
    /// True when the bill or one of its instalments is unpaid.
    /// </summary>
    public bool HasBillUnpaid => StatusBill == PaymentStatusDto.Unpaid || BillSchedules.Any(s => s.StatusBill == PaymentStatusDto.Unpaid);
}
