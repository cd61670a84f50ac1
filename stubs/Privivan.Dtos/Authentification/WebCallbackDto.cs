// Replaces WebCallbackDto of the maker's Privivan.Authentification.Dtos contract library.
namespace Privivan.Authentification.Dtos;

/// <summary>A call-back request; the premium one also carries the chosen appointment.</summary>
public class WebCallbackDto
{
    public string? Comment { get; set; }
    public int LicenceNumber { get; set; }
    public string? Email { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? PhoneNumber { get; set; }
    public DateTime CreationDate { get; set; }
    public string? Service { get; set; }
    public DateTime? ScheduledAppointmentDate { get; set; }
    public string? ScheduledAppointmentTimeSlot { get; set; }
}
