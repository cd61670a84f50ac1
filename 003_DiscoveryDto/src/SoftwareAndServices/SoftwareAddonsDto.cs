namespace Discovery.Dto.SoftwareAndServices;

/// <summary>
/// A service, complementary service or option attached to a licence. Id is the service id
/// (NOSERV for "no service", DIGICPTA/DIGICPTM for DigiCompta…); a tacit one renews by itself.
/// </summary>
public class SoftwareAddonsDto
{
    public string? Id { get; set; }
    public string? Label { get; set; }
    public DateTime? ExpirationDate { get; set; }
    public bool IsTacite { get; set; }
    public bool HasRetailerOnService { get; set; }
    public bool IsJeDeclareService { get; set; }
    public bool HasJeDeclareAccount { get; set; }
}
