/*
 * Renders the legend under the access-rights list, explaining the 'new' and 'soon' icons and the
 * mandatory-choice text, and renders an empty footer on mobile layouts. It subscribes to the
 * media-query service on initialization, keeps the latest MediaQueries and re-renders when they
 * change. It removes that subscription on disposal.
 */
using System;
using Discovery.Client.Components.Spacers;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.UserInformations.UserProfiles;

public class UserAlternativeEditProfileFooter: ComponentBase, IDisposable
{
    [Inject]
    private IStringLocalizer<UserProfile> Loc { get; set; }
    
    [Inject]
    private IMediaQueriesService MediaQueriesService { get; set; }

    [Parameter]
    public bool IsCreateUser { get; set; }
    
    /// <summary>
    /// Read during rendering to choose between the full legend and an empty footer; OnInitialized
    /// sets it before the first render.
    /// </summary>
    public MediaQueries MediaQueries { get; set; }

    protected override void OnInitialized()
    {
        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
        MediaQueries = MediaQueriesService.GetMediaQueries();
    }

    /// <summary>
    /// Events from the service do not trigger rendering by themselves, so StateHasChanged requests
    /// it.
    /// </summary>
    private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
    {
        MediaQueries = mediaQueries;

        StateHasChanged();
    }

    public void Dispose()
    {
        // Without unsubscribing, the service would keep a reference to this component and keep
        // calling its handler after removal.
        MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "access-footer");

        if (!MediaQueries.IsMobile)
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "access-footer-label");

            // Placement of the mandatory-choice text depends on the mode. When creating a user, it
            // leads the legend and is followed by a spacer. Otherwise it follows the legend block
            // as a sibling element.
            if (IsCreateUser)
            {
                builder.OpenElement(4, "div");
                builder.AddContent(5, Loc["MandatoryChoice"].Value);
                builder.CloseElement();

                builder.OpenComponent<Spacer3>(6);
                builder.AddAttribute(7, "Horizontal", true);
                builder.CloseComponent();
            }

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "force-newbubble-color");
            builder.OpenComponent<IconComponent>(10);
            builder.AddAttribute(11, "Icon", Icons.NewBubble);
            builder.AddAttribute(12, "IconStyle", IconStyle.Duotone);
            builder.AddAttribute(13, "Size", IconSize.Small);
            builder.AddAttribute(14, "Disabled", true);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(15, "div");
            builder.AddContent(16, Loc["AccessNew"].Value);
            builder.CloseElement();

            // A horizontal spacer separates the 'new' entry from the 'soon' entry.
            builder.OpenComponent<Spacer3>(17);
            builder.AddAttribute(18, "Horizontal", true);
            builder.CloseComponent();

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "force-hourglass-color");
            builder.OpenComponent<IconComponent>(21);
            builder.AddAttribute(22, "Icon", Icons.Hourglass);
            builder.AddAttribute(23, "IconStyle", IconStyle.Regular);
            builder.AddAttribute(24, "Size", IconSize.Small);
            builder.AddAttribute(25, "Disabled", true);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(26, "div");
            builder.AddContent(27, Loc["AccessSoon"].Value);
            builder.CloseElement();

            builder.CloseElement();

            if (!IsCreateUser)
            {
                builder.OpenElement(28, "div");
                builder.AddContent(29, Loc["MandatoryChoice"].Value);
                builder.CloseElement();
            }
        }

        builder.CloseElement();
    }
}
