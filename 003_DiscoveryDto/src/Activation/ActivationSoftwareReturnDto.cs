namespace Discovery.Dto.Activation;

/// <summary>
/// Answer of a software activation: where to install it from, its serial and the web sign-in.
/// </summary>
public class ActivationSoftwareReturnDto
{
    public string? LicWebUrlInstall { get; set; }
    public string? SerialNumber { get; set; }
    public string? LicWebLogin { get; set; }
    public string? LicWebPwd { get; set; }
}
