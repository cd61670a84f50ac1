namespace Discovery.Dto.CustomerManagement;

/// <summary>
/// A functional level of a licence (ACTIV, PRO, ELITE…), offered as a filter of the customer list.
/// </summary>
public class FunctionalLevelDto
{
    public string? FunctionalLevelCode { get; set; }
    public string? FunctionalLevelLabel { get; set; }
}
