namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A CMS article (page content, event…) and its sections, in the order to show them.
/// </summary>
public class ArticleCmsModel
{
    public string? Title { get; set; }
    public DateTime? ReferenceStartDate { get; set; }
    public DateTime? ReferenceEndDate { get; set; }
    public List<SectionCmsModel> Section { get; set; } = new();
}
