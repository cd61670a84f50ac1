namespace Discovery.Dto.Applications;

/// <summary>
/// An application a tier can reach. No caller reads its fields yet, so it carries none.
/// </summary>
public class DiscoveryApplicationsSocietesDto
{
}
