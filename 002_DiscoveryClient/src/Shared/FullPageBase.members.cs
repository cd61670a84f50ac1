using Discovery.BusinessLogic.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Shared;

/// <summary>
/// The members FullPageBase.cs and its pages (Unauthorized, Page404) use: services, the page's
/// breadcrumb contract, and the element references and sizes of the full-page background image.
/// </summary>
public abstract partial class FullPageBase
{
    private IStringLocalizer? _loc;

    [Inject]
    public INavigationService NavigationService { get; set; } = null!;

    [Inject]
    protected IJSRuntime JSRuntime { get; set; } = null!;

    [Inject]
    protected IMediaQueriesService MediaQueriesService { get; set; } = null!;

    [Inject]
    private IStringLocalizerFactory LocalizerFactory { get; set; } = null!;

    /// <summary>
    /// The resources of the page class itself (as IStringLocalizer&lt;T&gt; of that page).
    /// </summary>
    protected IStringLocalizer Loc => _loc ??= LocalizerFactory.Create(GetType());

    public MediaQueries MediaQueries { get; set; } = null!;

    public abstract Task<string> Url { get; }

    public abstract Task<string> Title { get; }

    /// <summary>
    /// Hands the page and its container to the page script, which then calls
    /// OnBackgroudImageLoaded and OnContainerResized.
    /// </summary>
    protected abstract void RegisterJsComponent();

    protected ElementReference _container;
    protected ElementReference _backgroundImage;
    protected bool _isBackgroundImageLoaded;
    protected string? _backgroundImageWith;
    protected string? _backgroundImageHeight;
    protected string? _backgroundImageStyle;
}
