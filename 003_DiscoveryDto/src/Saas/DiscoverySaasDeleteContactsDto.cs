namespace Discovery.Dto.Saas;

/// <summary>
/// Deletes SaaS collaborators, given by email.
/// </summary>
public class DiscoverySaasDeleteContactsDto
{
    public List<string> Emails { get; set; } = new();
    public DiscoverySaasUserDto? UserConnected { get; set; }
}
