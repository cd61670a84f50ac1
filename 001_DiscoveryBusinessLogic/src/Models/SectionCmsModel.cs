namespace Discovery.BusinessLogic.Models;

/// <summary>
/// One section of a CMS article; SecFileData is the HTML to show.
/// </summary>
public class SectionCmsModel
{
    public string? SecFileData { get; set; }
}
