/*
 * Renders one tab inside a cascaded DiscoveryTab container, which owns the selection. A default
 * tab claims the selection when it initializes if no tab is active yet. A click first runs the
 * caller's callback, then asks the container to select this tab. IsSelected drives the CSS classes
 * and the icon style.
 */
using Microsoft.AspNetCore.Components;
using Discovery.Client.Components.DiscoveryTab;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components.Web;

namespace Discovery.Client.Components.DiscoveryTab;

public partial class Tab : ITab
{
    [CascadingParameter]
    public DiscoveryTab DiscoveryTab { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public bool IsDefault { get; set; }

    [Parameter]
    public string TabId { get; set; }

    [Parameter]
    public Icons? TabIcon { get; set; }

    [Parameter]
    public string TabText { get; set; }

    [Parameter]
    public EventCallback OnClick { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object> AdditionalAttributes { get; set; }

    protected override void OnInitialized()
    {
        if (IsDefault)
        {
            // Only the first default tab to initialize takes the selection; later default tabs
            // leave the existing selection alone.
            if (this.DiscoveryTab?.ActiveTab == null)
            {
                this.DiscoveryTab?.SetActiveTab(this);
            }
        }
    }

    public bool IsSelected { get; set; } = false;

    private string _tabLineClass => !IsSelected ? "tab-line" : "tab-selected-line";

    private string _labelClass => !IsSelected ? "tab-label" : "tab-selected-label";

    private string _tabSelectedClass => !IsSelected ? "tab-unselected" : "tab-selected";

    private IconStyle _iconStyle => !IsSelected ? IconStyle.Regular : IconStyle.Solid;


    private async Task InternalOnClick()
    {
        if (OnClick.HasDelegate)
        {
            await OnClick.InvokeAsync();
        }

        // The selection changes only after the callback has been awaited, so the callback still
        // sees the previously active tab.
        this.DiscoveryTab?.SetActiveTab(this);
    }
}
