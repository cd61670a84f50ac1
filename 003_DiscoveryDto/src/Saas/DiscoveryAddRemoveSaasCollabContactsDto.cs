namespace Discovery.Dto.Saas;

/// <summary>
/// Gives SaaS access to some contacts of the tier and takes it from others, in one request.
/// </summary>
public class DiscoveryAddRemoveSaasCollabContactsDto
{
    public List<DiscoverySaasCreateContactDto> ContactsToAdd { get; set; } = new();
    public List<DiscoverySaasCreateContactDto> ContactsToRemove { get; set; } = new();
    public DiscoverySaasUserDto? UserConnected { get; set; }
}
