using Microsoft.AspNetCore.Components;

namespace Discovery.Client.Components.DiscoveryTab;

/// <summary>
/// A tab of a DiscoveryTab: its body is shown while it is the active tab.
/// </summary>
public interface ITab
{
    RenderFragment ChildContent { get; }

    bool IsSelected { get; set; }
}
