namespace Discovery.Dto.Saas;

/// <summary>
/// Deletes one SaaS folder, by id.
/// </summary>
public class DiscoverySaasDeleteDosDto
{
    public int DossierId { get; set; }
}
