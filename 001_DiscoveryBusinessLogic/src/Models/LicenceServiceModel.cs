namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A service attached to a licence, with the dates it starts and ends.
/// </summary>
public class LicenceServiceModel
{
    public int LicenceNumber { get; set; }
    public int ServiceId { get; set; }
    public int ServiceNumber { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
}
