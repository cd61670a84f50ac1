/*
 * Produces a page title by using the PageTitle parameter as the lookup key into this component's
 * localized string resources.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Components.PageTitle;

public partial class DiscoveryPageTitle
{
    /// <summary>
    /// Page title.
    /// </summary>
    [Parameter]
    public string? PageTitle { get; set; }


    /// <summary>
    /// String localizer instance.
    /// </summary>
    [Inject]
    private IStringLocalizer<DiscoveryPageTitle>? Loc { get; set; }

    public string? Title => GetTitle();

    private string? GetTitle()
    {
        // The indexer's LocalizedString becomes its text through the implicit string conversion.
        return Loc![PageTitle!];
    }
}
