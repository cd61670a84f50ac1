namespace Discovery.Dto.Licences;

/// <summary>
/// A licence of a tier as the SaaS licence listing sends it. No caller reads its fields yet, so
/// it carries none.
/// </summary>
public class DiscoveryPrivivanLicencesDto
{
}
