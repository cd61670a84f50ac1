namespace Discovery.Dto.Saas;

/// <summary>
/// Detaches contacts, by PCF code, from one folder.
/// </summary>
public class DiscoverySaasDetachContactsDto
{
    public int DosId { get; set; }
    public string[] Contacts { get; set; } = Array.Empty<string>();
}
