namespace Discovery.Dto.Contacts;

/// <summary>
/// A contact of a tier as the back office sends it.
/// </summary>
public class DiscoveryContactDto
{
    public string? PcfCode { get; set; }
    public int ContactId { get; set; }
    public string? Civilite { get; set; }
    public string? Prenom { get; set; }
    public string? Nom { get; set; }
    public string? Email { get; set; }

    /// <summary>
    /// Professional (office) phone number.
    /// </summary>
    public string? TelB { get; set; }

    /// <summary>
    /// Mobile phone number.
    /// </summary>
    public string? TelM { get; set; }
}
