namespace Discovery.Dto.Saas;

/// <summary>
/// Deletes several SaaS folders, by id.
/// </summary>
public class DiscoverySaasDeleteDossiersDto
{
    public int[] DosIds { get; set; } = Array.Empty<int>();
    public DiscoverySaasUserDto? UserConnected { get; set; }
}
