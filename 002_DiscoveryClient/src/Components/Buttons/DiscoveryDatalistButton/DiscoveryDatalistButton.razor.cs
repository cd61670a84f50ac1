/*
 * Renders a CallToAction button with a datalist whose visibility is driven by _displayDataList.
 * When the flag is false the datalist gets "display-none". OnClick hides the list and closes the
 * button's arrow, so list visibility and arrow state change together.
 */
using Privivan.Blazor.Components.CallToAction;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Discovery.Client.Components.Buttons.DiscoveryDatalistButton;

public partial class DiscoveryDatalistButton
{
    /// <summary>
    /// Starts false, so the datalist is hidden on first render.
    /// </summary>
    private bool _displayDataList = false;
    /// <summary>
    /// Datalist content.
    /// </summary>
    [Parameter]
    public RenderFragment DatalistContent { get; set; } = null!;

    /// <summary>
    /// Button text.
    /// </summary>
    [Parameter]
    public string ButtonText { get; set; } = null!;

    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object> AdditionalAttributes { get; set; } = null!;

    [Parameter]
    public bool AllowBlur { get; set; }

    /// <summary>
    /// Must be assigned before OnClick runs, because OnClick calls CloseArrowCta on it.
    /// </summary>
    private CallToAction DatalistButton { get; set; } = null!;

    private string DisplayNoneDatalistCssClass => !_displayDataList ? "display-none" : string.Empty;

    /// <summary>
    /// The flag is cleared before the arrow closes, so the next render hides the list.
    /// </summary>
    private void OnClick(MouseEventArgs args)
    {
        _displayDataList = false;
        DatalistButton.CloseArrowCta();
    }
}
