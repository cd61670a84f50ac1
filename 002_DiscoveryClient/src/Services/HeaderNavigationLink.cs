using Privivan.Blazor.Components.Icon;

namespace Discovery.Client.Services;

/// <summary>
/// One tab of a page header, shown by PageNavHeader when the user passes its policy.
/// </summary>
public class HeaderNavigationLink
{
    public int Index { get; set; }

    public string Href { get; set; } = string.Empty;

    public Icons Icon { get; set; }

    public string Title { get; set; } = string.Empty;

    public string? PolicyName { get; set; }

    public Dictionary<string, object>? AdditionalAttributes { get; set; }

    public HeaderNavigationLink Clone() => (HeaderNavigationLink)MemberwiseClone();
}
