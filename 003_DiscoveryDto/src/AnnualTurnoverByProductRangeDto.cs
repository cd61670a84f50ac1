namespace Discovery.Dto;

/// <summary>
/// Yearly turnover of the partner's customers for one product range (horizontale, verticale…).
/// </summary>
public class AnnualTurnoverByProductRangeDto
{
    public decimal AnnualTurnover { get; set; }
    public string? ProductRange { get; set; }
}
