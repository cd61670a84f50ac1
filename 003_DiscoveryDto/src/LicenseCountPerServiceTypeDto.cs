namespace Discovery.Dto;

/// <summary>
/// Licences of the partner's customers with an active service, and without one.
/// </summary>
public class LicenseCountPerServiceTypeDto
{
    public int ActiveServiceCount { get; set; }
    public int InactiveServiceCount { get; set; }
}
