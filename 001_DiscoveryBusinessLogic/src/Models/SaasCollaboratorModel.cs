namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A SaaS collaborator of the tier, as the collaborator and folder lists show it.
/// </summary>
public class SaasCollaboratorModel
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
