namespace Discovery.Dto.Cms;

/// <summary>
/// One section of a CMS article; SecFileData is its HTML.
/// </summary>
public class DiscoverySectionCmsDto
{
    public string? SecFileData { get; set; }
}
