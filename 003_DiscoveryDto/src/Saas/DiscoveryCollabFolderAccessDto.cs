namespace Discovery.Dto.Saas;

/// <summary>
/// A collaborator as seen from one SaaS folder: whether they reach the folder, hold a seat on its
/// licence, and have activated their account.
/// </summary>
public class DiscoveryCollabFolderAccessDto
{
    public string? ContactEmail { get; set; }
    public bool HasFolderAccess { get; set; }
    public bool HasLicenceAccess { get; set; }

    /// <summary>
    /// True when this folder is the only one that gives the collaborator a seat on its licence.
    /// </summary>
    public bool HasOnlyFolderAccess { get; set; }
    public bool HasValidAccount { get; set; }
}
