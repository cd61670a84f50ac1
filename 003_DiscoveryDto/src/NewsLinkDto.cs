namespace Discovery.Dto;

/// <summary>
/// A link shown under a news item.
/// </summary>
public class NewsLinkDto
{
    public string? Link { get; set; }
}
