namespace Discovery.Dto.Saas;

/// <summary>
/// A contact, by email and tier, that gains or loses SaaS access.
/// </summary>
public class DiscoverySaasCreateContactDto
{
    public string? CctEmail { get; set; }
    public string? PcfCode { get; set; }
}
