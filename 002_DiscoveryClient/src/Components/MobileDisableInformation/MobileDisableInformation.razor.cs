/*
 * Holds a Blazor component's parameters and injected localizer, and builds a localized notice
 * about mobile access that varies with the page variant.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Components.MobileDisableInformation;

public partial class MobileDisableInformation : ComponentBase
{
    /// <summary>
    /// The enum name is appended to the resource key, so Saas reads "txt_FuturMobileAccessSaas".
    /// MarkupString renders the localized text as raw HTML instead of encoding it.
    /// </summary>
    private MarkupString FutureMobileAccessText =>
        new MarkupString(Loc[$"txt_FuturMobileAccess{ForPage}"]);

    [Inject]
    private IStringLocalizer<MobileDisableInformation> Loc { get; set; }

    [Parameter]
    public For ForPage { get; set; }
    [Parameter]
    public bool HiddenMessage { get; set; }

    public enum For
    {
        Default,
        Saas
    }
}
