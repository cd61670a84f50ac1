namespace Discovery.Dto.Saas;

/// <summary>
/// One row of a paginated SaaS collaborator list. Its property names are the field names that
/// the list's filters and sorts use.
/// </summary>
public class DiscoveryFilteredSaasCollaboratorDto
{
    public string? LastName { get; set; }
    public string? FirstName { get; set; }
    public string? Email { get; set; }
    public string? PcfCode { get; set; }
    public bool HasValidatedAccount { get; set; }
    public int AssignedFolderCount { get; set; }
    public bool IsInAssociationProcess { get; set; }
    public bool IsInDissociationProcess { get; set; }
}
