namespace Discovery.Dto.Saas;

/// <summary>
/// Server-side shape of a folder in the firm's own folder list; its property names are the field
/// names that the list sorts and filters on.
/// </summary>
public class DiscoveryDtoCabinetFolderListing
{
    public string? FolderLabel { get; set; }
    public string? ArticleLabel { get; set; }
    public int NbCollabsAttached { get; set; }
}
