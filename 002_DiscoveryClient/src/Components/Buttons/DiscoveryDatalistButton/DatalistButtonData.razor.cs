/*
 * Renders one datalist entry with a label. Any unmatched attributes are captured, and the "class"
 * value is split out so it can be applied separately while all other attributes pass through.
 */
using Microsoft.AspNetCore.Components;

namespace Discovery.Client.Components.Buttons.DiscoveryDatalistButton;

public partial class DatalistButtonData
{
    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object>? AdditionalAttributes { get; set; }

    /// <summary>
    /// Datalist item label.
    /// </summary>
    [Parameter]
    public string Label { get; set; } = null!;

    /// <summary>
    /// Yields the captured "class" value only when it is a string. A missing value, a non-string
    /// value or no captured attributes gives an empty string.
    /// </summary>
    private string CssClass {
        get {
            if (AdditionalAttributes != null && AdditionalAttributes.TryGetValue("class", out var c) && c is string cssClass)
            {
                return cssClass;
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Rebuilds a new dictionary on every read, without "class". It is null when no attributes were
    /// captured.
    /// </summary>
    private IReadOnlyDictionary<string, object>? InternalAdditionalAttributes => this.AdditionalAttributes?
        .Where(w => w.Key != "class")
        .ToDictionary(k => k.Key, v => v.Value);
}
