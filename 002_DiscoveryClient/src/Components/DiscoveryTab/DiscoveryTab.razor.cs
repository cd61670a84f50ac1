/*
 * Tracks which child tab is active and swaps selection flags between the old and new tab before
 * re-rendering.
 */
using Microsoft.AspNetCore.Components;
using Privivan.Blazor.Components.Icon;


namespace Discovery.Client.Components.DiscoveryTab;

public partial class DiscoveryTab
{
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    public ITab ActiveTab { get; private set; }

    public void SetActiveTab(ITab tab)
    {
        // Re-selecting the current tab does nothing and skips the re-render.
        if (this.ActiveTab != tab)
        {
            tab.IsSelected = true;
            if (ActiveTab != null)
                ActiveTab.IsSelected = false;

            this.ActiveTab = tab;

            this.StateHasChanged();
        }
    }

}
