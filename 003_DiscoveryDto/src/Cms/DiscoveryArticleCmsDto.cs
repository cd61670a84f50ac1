namespace Discovery.Dto.Cms;

/// <summary>
/// An article of the CMS with its sections. Events are articles whose reference dates tell
/// when the event starts and ends.
/// </summary>
public class DiscoveryArticleCmsDto
{
    public string? Title { get; set; }
    public DateTime? ReferenceStartDate { get; set; }
    public DateTime? ReferenceEndDate { get; set; }
    public List<DiscoverySectionCmsDto> Section { get; set; } = new();
}
