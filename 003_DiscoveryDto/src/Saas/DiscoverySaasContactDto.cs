namespace Discovery.Dto.Saas;

/// <summary>
/// A contact who opens a SaaS folder: their SaaS login and their email.
/// </summary>
public class DiscoverySaasContactDto
{
    public string? Login { get; set; }
    public string? Email { get; set; }
}
