/*
 * Runs a full-screen page that sets up the shared layout through ViewBag, follows media query
 * changes and sizes a background image so it covers its container. Synchronous initialization sets
 * the layout flags and subscribes to media query changes, then the async phase builds the
 * breadcrumb. After the first render, and whenever script reports that the image loaded or the
 * container resized, the image is rescaled and its size and offset are stored for the markup.
 * Dispose undoes the title hiding and the subscription.
 */
using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Services;
using Discovery.Client.JsInterop;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Shared;

public abstract partial class FullPageBase : ComponentBase, IWithBreadcrumbPage, IDisposable
{
    public IEnumerable<string> AllowedAncestorUrls => new[] { "*" };

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Clearing first keeps flags left by a previous page from carrying over, and Refresh
        // publishes the new values to the layout.
        ViewBag.Clear();
        ViewBag.Set("HeaderClass", "full-page-header");
        ViewBag.Set("TitleClass", "title-light");
        ViewBag.Set("ContentAdditionalClass", "full-page-content");
        ViewBag.Set("Breadcrumb", true);
        ViewBag.Set("HideTitle", true);
        ViewBag.Refresh();

        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
        // The current state is read directly because the event only reports later changes.
        MediaQueries = MediaQueriesService.GetMediaQueries();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
    }

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);
        if (firstRender)
        {
            RegisterJsComponent();
            RescaleBackgroundImage();
        }
    }

    void RescaleBackgroundImage()
    {
        // Both element references must be captured and the image must have reported loading,
        // otherwise there is nothing usable to measure.
        if (_container.Equals(default) || _backgroundImage.Equals(default) || !_isBackgroundImageLoaded)
        {
            return;
        }

        // These synchronous calls need the in-process JS runtime.
        var containerDomData = (JSRuntime as IJSInProcessRuntime).Invoke<DomRect>("getElementBoundingRect", _container);
        var imageDomData = (JSRuntime as IJSInProcessRuntime).Invoke<DomRect>("getElementBoundingRect", _backgroundImage);

        double scaleHorizontalFactor = containerDomData.Width / imageDomData.Width;
        double scaleVerticalFactor = containerDomData.Height / imageDomData.Height;

        // The larger factor is used so the image covers the container. For a 1000x500 container
        // and a 500x500 image the factors are 2 and 1, so the size becomes 1000x1000 and top
        // becomes -250, which centres the overflow.
        bool scaleHorizontal = scaleHorizontalFactor > scaleVerticalFactor;

        double backgroundScaleWidth = scaleHorizontal ? containerDomData.Width : imageDomData.Width * scaleVerticalFactor;
        double backgroundScaleHeight = scaleHorizontal ? imageDomData.Height * scaleHorizontalFactor : containerDomData.Height;

        double backgroundPositionTop = 0d;
        double backgroundPositionLeft = 0d;
        if (backgroundScaleWidth > containerDomData.Width)
        {
            backgroundPositionLeft = -((backgroundScaleWidth - containerDomData.Width) / 2d);
        }
        else if (backgroundScaleHeight > containerDomData.Height)
        {
            backgroundPositionTop = -((backgroundScaleHeight - containerDomData.Height) / 2d);
        }

        _backgroundImageWith = $"{backgroundScaleWidth:F0}";
        _backgroundImageHeight = $"{backgroundScaleHeight:F0}";
        _backgroundImageStyle = $"top: {backgroundPositionTop:F0}px; left: {backgroundPositionLeft:F0}px;";

        StateHasChanged();
    }

    [JSInvokable]
    public void OnBackgroudImageLoaded()
    {
        _isBackgroundImageLoaded = true;
        RescaleBackgroundImage();
    }

    [JSInvokable]
    public void OnContainerResized()
    {
        RescaleBackgroundImage();
    }

    void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
    {
        MediaQueries = mediaQueries;
        StateHasChanged();
    }

    public void Dispose()
    {
        // Only HideTitle is removed here, and the other keys stay until the next page clears them.
        // Unsubscribing stops events from reaching a disposed component.
        ViewBag.Remove("HideTitle");
        ViewBag.Refresh();
        MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
    }
}
