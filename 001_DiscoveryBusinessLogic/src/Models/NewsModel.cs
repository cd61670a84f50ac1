namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A news item of the back office: its excerpt (ShortContent) is shown in the news list, its
/// content in the news page.
/// </summary>
public class NewsModel
{
    public string? Title { get; set; }
    public string? Content { get; set; }
    public DateTime PublicationDate { get; set; }
    public string? ShortContent { get; set; }
    public string? Category { get; set; }
    public List<NewsLink> Links { get; set; } = new();
}
