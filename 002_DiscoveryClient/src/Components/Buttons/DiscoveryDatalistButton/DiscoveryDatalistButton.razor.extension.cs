/*
 * Derives two values from the captured attributes: the tutorial marker and the disabled flag.
 */
using System.Linq;

namespace Discovery.Client.Components.Buttons.DiscoveryDatalistButton;

public partial class DiscoveryDatalistButton
{
    /// <summary>
    /// Keeps only the "data-tutorial" entry. It is null when no attributes were captured.
    /// </summary>
    private IReadOnlyDictionary<string, object> DataTutorial => this.AdditionalAttributes?
            .Where(w => w.Key == "data-tutorial")
            .ToDictionary(k => k.Key, v => v.Value) ?? null!;

    /// <summary>
    /// True only for a boolean true. A string such as "true" or a missing key gives false.
    /// </summary>
    private bool Disabled => this.AdditionalAttributes != null && AdditionalAttributes.TryGetValue("disabled", out var disabled) && disabled is bool b && b;
}
