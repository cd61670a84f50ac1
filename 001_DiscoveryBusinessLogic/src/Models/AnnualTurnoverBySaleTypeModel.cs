namespace Discovery.BusinessLogic.Models;

/// <summary>
/// Turnover of one year (the Year part of Year), new sales against recurring sales.
/// </summary>
public class AnnualTurnoverBySaleTypeModel
{
    public DateTime Year { get; set; }
    public decimal AnnualTurnoverConquete { get; set; }
    public decimal AnnualTurnoverRecurent { get; set; }
    public decimal AnnualTurnoverTotal { get; set; }
}
