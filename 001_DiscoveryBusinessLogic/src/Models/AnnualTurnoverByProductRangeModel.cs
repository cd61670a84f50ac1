namespace Discovery.BusinessLogic.Models;

/// <summary>
/// Yearly turnover of the partner's customers for one product range.
/// </summary>
public class AnnualTurnoverByProductRangeModel
{
    public decimal AnnualTurnover { get; set; }
    public string? ProductRange { get; set; }
}
