namespace Discovery.Dto.Saas;

/// <summary>
/// Attaches or detaches a contact, given by email, to or from a set of folders.
/// </summary>
public class DiscoverySaasAttachDetachContactDto
{
    public string? CctEmail { get; set; }
    public DiscoverySaasDossierDto[] Dossiers { get; set; } = Array.Empty<DiscoverySaasDossierDto>();

    /// <summary>
    /// Full name of the user who asks, for the server's log.
    /// </summary>
    public string? UserInfo { get; set; }
}
