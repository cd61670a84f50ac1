namespace Discovery.BusinessLogic.Models;

/// <summary>
/// One computer on which a licence's software is installed: its number, when it was activated
/// and the desktop version it runs.
/// </summary>
public class SoftwareSetupModel
{
    public int ComputerIndex { get; set; }
    public DateTime? ActivationDate { get; set; }
    public string? DeskVersion { get; set; }
}
