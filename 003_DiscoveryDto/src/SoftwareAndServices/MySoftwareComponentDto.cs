namespace Discovery.Dto.SoftwareAndServices;

/// <summary>
/// A component (add-on installer) that can be downloaded for a licence's software.
/// </summary>
public class MySoftwareComponentDto
{
    public string? ComponentName { get; set; }
    public long ComponentSize { get; set; }
    public string? InstallerUrl { get; set; }
}
