namespace Discovery.Dto.SoftwareAndServices;

/// <summary>
/// One computer on which a licence's software is installed.
/// </summary>
public class MySoftwareSetupDto
{
    public int ComputerIndex { get; set; }
    public DateTime? ActivationDate { get; set; }
    public string? DeskVersion { get; set; }
}
