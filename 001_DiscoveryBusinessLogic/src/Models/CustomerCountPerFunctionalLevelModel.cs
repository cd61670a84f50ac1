namespace Discovery.BusinessLogic.Models;

/// <summary>
/// Number of customers of the partner at one functional level.
/// </summary>
public class CustomerCountPerFunctionalLevelModel
{
    public int CustomerCount { get; set; }
    public string? FunctionalLevel { get; set; }
}
