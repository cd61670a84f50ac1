namespace Discovery.BusinessLogic.Models;

/// <summary>
/// The collaborator shown on the collaborator details page.
/// </summary>
public class SaasCollaboratorDetailsModel
{
    public string? Email { get; set; }
    public string? Firstname { get; set; }
    public string? Lastname { get; set; }
    public bool AccountValidated { get; set; }
    public bool IsSaasCollaborator { get; set; }
}
