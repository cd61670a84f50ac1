namespace Discovery.Dto.Activation;

/// <summary>
/// A computer of an activation and the code that unlocks the software on it.
/// </summary>
public class MachCoRsDto
{
    public string? MachineKey { get; set; }
    public string? DebridageCode { get; set; }
}
