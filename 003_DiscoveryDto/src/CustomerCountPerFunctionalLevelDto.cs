namespace Discovery.Dto;

/// <summary>
/// Number of customers of the partner at one functional level.
/// </summary>
public class CustomerCountPerFunctionalLevelDto
{
    public int CustomerCount { get; set; }
    public string? FunctionalLevel { get; set; }
}
