namespace Discovery.Dto;

/// <summary>
/// A news item of the back office, with its excerpt (ShortContent) and its links.
/// </summary>
public class NewsDto
{
    public string? Title { get; set; }
    public string? Content { get; set; }
    public DateTime PublicationDate { get; set; }
    public string? ShortContent { get; set; }
    public string? Category { get; set; }
    public NewsLinkDto[]? Links { get; set; }
}
