/*
 * Renders the technical support pages behind a named authorization policy, choosing the Activation
 * or CodeOfTheDay component by comparing the current base-relative URL with PageUrls values rather
 * than by reading the Page parameter. OnInitialized subscribes to media query changes and reads
 * the current MediaQueries; each change stores the new value and triggers a re-render. Dispose
 * removes the subscription, so the service does not keep calling into a disposed component.
 * OnInitializedAsync sets up the header links through IWithHeaderPage.
 */
using Discovery.BusinessLogic.Services;
using Discovery.Client.Services;
using Discovery.Client.Shared;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Components.Web.Extensions.Head;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Pages;

[Authorize(Policy = "TechnicalSupportPolicy")]
[Route("/support-technique")]
[Route("/support-technique/{Page}")]
public class TechnicalSupport : ComponentBase, IWithHeaderPage, IDisposable
{
    private const string PageNavHeaderKey = "36B63C3B-AE8A-4DE7-8084-BE7DCF89697E";
    private const string PageNavHeaderMobileKey = "B63F244F-476A-410C-AFFD-E057A0D57888";

    [Inject] private IStringLocalizer<TechnicalSupport> Loc { get; set; } = null!;
    [Inject] private IMediaQueriesService MediaQueriesService { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;
    [Inject] public IHeaderNavigationLinkService HeaderNavigationLinkService { get; set; } = null!;
    [Parameter] public string? Page { get; set; }

    private MediaQueries MediaQueries { get; set; } = null!;
    private NavMenuMobile _navMenuMobile = null!;

    /// <summary>
    /// ToBaseRelativePath returns the path without a leading slash, so one is added; for example
    /// "support-technique/x" becomes "/support-technique/x". Any query string stays in the result,
    /// so a URL carrying one matches neither PageUrls value.
    /// </summary>
    private string currentRelativePathUrl => "/" + NavigationManager.ToBaseRelativePath(NavigationManager.Uri);

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // The subscription is removed in Dispose.
        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
        MediaQueries = MediaQueriesService.GetMediaQueries();    
    }
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await ((IWithHeaderPage)this).SetupNavigationLinks();
    }
    void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
    {
        // Stores the latest values before StateHasChanged so the next render sees them.
        MediaQueries = mediaQueries;

        StateHasChanged();
    }

    public void Dispose()
    {
        MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
    }


    void NavMenuMobile_Show()
    {
        _navMenuMobile.IsCollapsed = false;
    }
    
    //Header navigation links
    public List<HeaderNavigationLink> NavigationLinks { get; set; } = null!;

    public string PageName => "TechnicalSupport";

    public Dictionary<string, object[]>? GetHeaderUrlArguments()
    {
        return null;
    }

    public Dictionary<string, Dictionary<string, object>>? GetHeaderAttributes()
    {
        return null;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Title>(0);
        builder.AddAttribute(1, "Value", (string)Loc["TitlePage"]);
        builder.CloseComponent();

        // Read once so both comparisons use the same value; when neither matches, only the title
        // is rendered.
        var relativeUrl = currentRelativePathUrl;
        if (relativeUrl == PageUrls.TechnicalSupportActivation)
        {
            builder.OpenComponent<Discovery.Client.Components.TechnicalSupport.Activation.Activation>(2);
            builder.CloseComponent();
        }
        else if (relativeUrl == PageUrls.TechnicalSupportCodeOfTheDay)
        {
            builder.OpenComponent<Discovery.Client.Components.TechnicalSupport.CodeOfTheDay.CodeOfTheDay>(3);
            builder.CloseComponent();
        }
    }
}
