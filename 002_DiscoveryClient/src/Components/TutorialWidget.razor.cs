/*
 * Renders the tutorial entry of the top bar: a light school icon in a header div and, outside
 * mobile layouts, the TutorialMenu. It reads media query state at initialization, follows the
 * service's change event and unsubscribes in Dispose.
 */
using Discovery.Client.Components.RightPanels;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components;

public class TutorialWidget : ComponentBase, IDisposable
{
    [Inject]
    private IMediaQueriesService MediaQueriesService { get; set; }
    
    private MediaQueries MediaQueries { get; set; }
    
    protected override void OnInitialized()
    {
        base.OnInitialized();
        MediaQueries = MediaQueriesService.GetMediaQueries();
        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
    }

    /// <summary>
    /// Stores the new state without requesting a render, so a layout switch shows up only when
    /// something else re-renders this component.
    /// </summary>
    private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
    {
        MediaQueries = mediaQueries;
    }

    public void Dispose()
    {
        MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "tutorial-widget-icon");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "tutorial-widget-header");
        builder.OpenComponent<IconComponent>(6);
        builder.AddAttribute(7, "Icon", Icons.School);
        builder.AddAttribute(8, "IconStyle", IconStyle.Light);
        builder.AddAttribute(9, "Size", IconSize.Large);
        builder.AddAttribute(10, "DisabledAtiveStyle", true);
        builder.CloseComponent();
        builder.CloseElement();

        if (!MediaQueries.IsMobile)
        {
            builder.OpenComponent<TutorialMenu>(11);
            builder.CloseComponent();
        }

        builder.CloseElement();
    }
}
