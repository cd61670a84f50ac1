using System.Globalization;
using Discovery.Dto.Bill;

namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A credit note of the account.
/// </summary>
public class CreditModel
{
    public string? Number { get; set; }
    public DateTime DateLocal { get; set; }
    public decimal AmountAllTaxes { get; set; }

    /// <summary>
    /// Amount with two decimals and the euro sign, in the current culture (e.g. "1 234,50 €").
    /// </summary>
    public string StringAmountAllTaxes => $"{AmountAllTaxes.ToString("N2", CultureInfo.CurrentCulture)} €";

    public TypologyDto Typology { get; set; }

    /// <summary>
    /// What the credits list's filters hold (its FilterContext&lt;CreditModel&gt;), not credit data.
    /// </summary>
    public string? TypologyAsString { get; set; }
    public string? AmountAllTaxesAsString { get; set; }
    public DateTime StartDateLocal { get; set; }
    public DateTime EndDateLocal { get; set; }

    /// <summary>
    /// Link to the credit's document; HasDownloadLink tells whether it can be downloaded.
    /// </summary>
    public string DowloadLink { get; set; } = string.Empty;
    public bool HasDownloadLink { get; set; }

    /// <summary>
    /// Selection state in the credits list.
    /// </summary>
    public bool IsSelected { get; set; }
}
