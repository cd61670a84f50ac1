namespace Discovery.Dto;

/// <summary>
/// Yearly turnover of the partner's customers for one functional level (ACTIV, PRO, ELITE…).
/// </summary>
public class AnnualTurnoverByFunctionalLevelDto
{
    public decimal AnnualTurnover { get; set; }
    public string? FunctionalLevel { get; set; }
}
