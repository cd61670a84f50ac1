namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A folder of a licence.
/// </summary>
public class FolderModel
{
    public int Id { get; set; }
    public string? Label { get; set; }
    public string? PcfCode { get; set; }
    public string? ArticleCode { get; set; }
    public string? Type { get; set; }
    public DateTime? DateExpireLocal { get; set; }
}
