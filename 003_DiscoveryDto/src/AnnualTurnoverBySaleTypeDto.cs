namespace Discovery.Dto;

/// <summary>
/// Turnover of one year, split between new sales (conquête) and recurring sales; Year holds the
/// year as a date (its Year part is what counts).
/// </summary>
public class AnnualTurnoverBySaleTypeDto
{
    public DateTime Year { get; set; }
    public decimal AnnualTurnoverConquete { get; set; }
    public decimal AnnualTurnoverRecurent { get; set; }
    public decimal AnnualTurnoverTotal { get; set; }
}
