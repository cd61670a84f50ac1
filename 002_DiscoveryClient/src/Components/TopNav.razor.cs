/*
 * Renders the application's top navigation bar: a logo link to the home page, then either a mobile
 * row or a desktop row. The mobile row has the current user and a main menu button, and the
 * desktop row has the software, tutorial and user widgets. The bar folds up when the page scrolls
 * down past the header height, which JavaScript measures after the first render, and unfolds on
 * any upward scroll. The mobile buttons forward clicks to the parent through OpenMainMenuRequested
 * and OpenUserMenuRequested. ChangeSelection tracks which panel type owns the shared RightPanel
 * and toggles its content.
 */
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Navigation;
using Discovery.Client.Components.RightPanels;
using Discovery.Client.JsInterop;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;
using System;
using System.Threading.Tasks;
using Discovery.Client.Components.Tutorials;

namespace Discovery.Client.Components;

public class TopNav : ComponentBase
{
    private enum OpenPanelTypes
    {
        None,
        Application,
        Notification,
        User
    }

    /// <summary>
    /// The panel type that last placed content in RightPanel; None when nothing is open.
    /// </summary>
    private OpenPanelTypes _openedPanel = OpenPanelTypes.None;

    [Inject] private IJSRuntime JSRuntime { get; set; }

    [Inject] private IStringLocalizer<TopNav> Loc { get; set; }

    [Inject] private IUserService UserService { get; set; }

    [Inject] private IMediaQueriesService MediaQueriesService { get; set; }

    [Parameter]
    public string MenuCollapsedClass { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public RightPanel RightPanel { get; set; }

    [Parameter] public EventCallback OpenMainMenuRequested { get; set; }

    [Parameter] public EventCallback OpenUserMenuRequested { get; set; }


    /// <summary>
    /// Zero until the first render's JavaScript call returns, so a downward scroll to any positive
    /// offset folds the bar before the height is known.
    /// </summary>
    private int _headerHeight = 0;

    private bool _isFoldUp = false;
    private string FoldUpClass => _isFoldUp ? "fold-up" : string.Empty;

    public MediaQueries MediaQueries { get; set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // Scroll events arrive through the static ScrollHandler.Scroll event and drive
        // ScrollHandler_Scroll.
        ScrollHandler.Scroll += ScrollHandler_Scroll;

        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
        MediaQueries = MediaQueriesService.GetMediaQueries();
    }

    private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
    {
        MediaQueries = mediaQueries;
        StateHasChanged();
    }

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        if (firstRender)
            _headerHeight = ((IJSInProcessRuntime)JSRuntime).Invoke<int>("getHeaderHeight");
    }

    private async Task OnMainMenuButtonClicked()
    {
        if (OpenMainMenuRequested.HasDelegate)
            await OpenMainMenuRequested.InvokeAsync();
    }

    private async Task OnUserMenuButtonClicked()
    {
        if (OpenUserMenuRequested.HasDelegate)
            await OpenUserMenuRequested.InvokeAsync();
    }

    private void ScrollHandler_Scroll(double scrollY, bool isScrollDown)
    {
        // Already folded while scrolling down, so there is nothing to change and no render is
        // requested.
        if (isScrollDown && _isFoldUp)
            return;

        // Folds only past the header height. With a height of 80, scrolling down at 50 leaves the
        // bar open and at 120 folds it.
        if (isScrollDown && !_isFoldUp && scrollY > _headerHeight)
        {
            _isFoldUp = true;
            StateHasChanged();
        }
        else if (!isScrollDown && _isFoldUp)
        {
            // Reached on any upward scroll while folded, whatever the position, so the bar
            // reappears at once.
            _isFoldUp = false;
            StateHasChanged();
        }
    }

    private void OnAppClicked(RenderFragment detail)
    {
        ChangeSelection(OpenPanelTypes.Application, detail);
    }

    private void OnNotificationClicked(RenderFragment detail)
    {
        ChangeSelection(OpenPanelTypes.Notification, detail);
    }

    /// <summary>
    /// Handles three cases. A different panel type replaces RightPanel's content with detail. The
    /// same type while the panel is hidden only unhides it and keeps its content. The same type
    /// while the panel is visible clears the content and resets to None. For example, clicking
    /// notifications twice opens and then closes it, and a third click opens it again with the new
    /// detail.
    /// </summary>
    private void ChangeSelection(OpenPanelTypes newSelection, RenderFragment detail, Action additionalAction = null)
    {
        if (newSelection == _openedPanel)
        {
            if (RightPanel.Hidden)
                RightPanel.Hidden = false;
            else
            {
                _openedPanel = OpenPanelTypes.None;
                RightPanel.Content = null;
            }
        }
        else
        {
            _openedPanel = newSelection;
            RightPanel.Content = detail;
        }

        // The optional extra step runs after the selection change and before the re-render.
        additionalAction?.Invoke();
        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "nav");
        builder.AddAttribute(1, "class", "top-nav " + MenuCollapsedClass + " " + FoldUpClass);
        builder.AddAttribute(2, "id", "main-header");

        builder.OpenComponent<TrackedNavLink>(3);
        builder.AddAttribute(4, "href", "/");
        builder.AddAttribute(5, "class", "logo-ctn");
        builder.AddAttribute(6, "id", "TopNav_imgLogoEbp");
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(logoBuilder =>
            logoBuilder.AddMarkupContent(8, "<img src=\"/images/logo-ebp-by-ixriren.svg\" width=\"164\">")));
        builder.CloseComponent();

        if (MediaQueries.IsMobile)
        {
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "top-nav-right");
            builder.OpenComponent<CurrentUser>(11);
            builder.AddAttribute(12, "OnClick", EventCallback.Factory.Create(this, OnUserMenuButtonClicked));
            builder.CloseComponent();
            builder.AddMarkupContent(13, "\n            ");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "btn-round m cta-2 material-icons");
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnMainMenuButtonClicked));
            builder.AddContent(17, IconsManager.GetSvg(Icons.Menu));
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "flex-row");
            // TutorialManager builds the data-tutorial value from the given array, which tags this
            // row for the tutorial.
            builder.AddAttribute(20, "data-tutorial", TutorialManager.GetElementDataAttributes(new int[] { 2 }));
            builder.OpenComponent<OnlineSoftwareWidget>(21);
            builder.CloseComponent();
            builder.AddMarkupContent(22, "\n            ");
            builder.OpenComponent<TutorialWidget>(23);
            builder.CloseComponent();
            builder.AddMarkupContent(24, "\n            ");
            builder.OpenComponent<CurrentUser>(25);
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
