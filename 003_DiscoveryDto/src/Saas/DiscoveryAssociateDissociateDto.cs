namespace Discovery.Dto.Saas;

/// <summary>
/// One batch of folder and collaborator assignments of a tier. Folder-keyed lists map a folder
/// id to collaborator emails; contact-keyed lists map a collaborator email to folder ids.
/// </summary>
public class DiscoveryAssociateDissociateDto
{
    public string? PcfCode { get; set; }
    public DiscoverySaasUserDto? UserConnected { get; set; }
    public Dictionary<int, List<string>> RattachFolderToContactsList { get; set; } = new();
    public Dictionary<string, List<int>> RattachContactToFoldersList { get; set; } = new();
    public Dictionary<int, List<string>> DetachFolderFromContactsList { get; set; } = new();
    public Dictionary<string, List<int>> DetachContactFromFoldersList { get; set; } = new();
}
