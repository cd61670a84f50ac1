namespace Discovery.BusinessLogic.Models;

/// <summary>
/// Licences of the partner's customers with an active service, and without one.
/// </summary>
public class LicenseCountPerServiceTypeModel
{
    public int ActiveServiceCount { get; set; }
    public int InactiveServiceCount { get; set; }
}
