namespace Discovery.Dto.Saas;

/// <summary>
/// A folder of a licence and whether a given collaborator is assigned to it.
/// </summary>
public class DiscoverySaasFolderAssignDto
{
    public int DosId { get; set; }
    public string? DosLibelle { get; set; }
    public bool IsMyCollabAssigned { get; set; }
}
