namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A link shown under a news item.
/// </summary>
public class NewsLink
{
    public string? Link { get; set; }
}
