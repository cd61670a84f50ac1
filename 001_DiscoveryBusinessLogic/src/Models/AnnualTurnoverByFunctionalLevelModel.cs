namespace Discovery.BusinessLogic.Models;

/// <summary>
/// Yearly turnover of the partner's customers for one functional level.
/// </summary>
public class AnnualTurnoverByFunctionalLevelModel
{
    public decimal AnnualTurnover { get; set; }
    public string? FunctionalLevel { get; set; }
}
