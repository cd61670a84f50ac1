namespace Discovery.BusinessLogic.Models.CustomerManagement;

/// <summary>
/// A functional level of a licence (ACTIV, PRO, ELITE…), offered as a filter of the customer list.
/// </summary>
public class FunctionalLevelModel
{
    public string? FunctionalLevelCode { get; set; }
    public string? FunctionalLevelLabel { get; set; }
}
