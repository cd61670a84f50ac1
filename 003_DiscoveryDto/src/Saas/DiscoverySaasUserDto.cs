namespace Discovery.Dto.Saas;

/// <summary>
/// The signed-in user sent along with a SaaS request, so the server knows who made it.
/// </summary>
public class DiscoverySaasUserDto
{
    /// <summary>
    /// Email of the signed-in contact.
    /// </summary>
    public string? ContactConnected { get; set; }

    /// <summary>
    /// PCF code of the signed-in contact's tier.
    /// </summary>
    public string? TiersConnected { get; set; }
}
