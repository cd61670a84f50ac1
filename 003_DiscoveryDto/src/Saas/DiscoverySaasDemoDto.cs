namespace Discovery.Dto.Saas;

/// <summary>
/// A SaaS demo (trial folder) of a tier. No caller reads its fields yet, so it carries none.
/// </summary>
public class DiscoverySaasDemoDto
{
}
