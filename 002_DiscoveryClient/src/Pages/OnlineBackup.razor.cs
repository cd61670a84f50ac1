/*
 * Blazor page for the online backup section that first checks the current user against
 * "OnlineBackupPolicy" and sends users who fail it to the unauthorized page. For authorized users
 * it sets up the breadcrumb and header navigation links, then redirects to the first link's
 * address when that differs from the backup list URL. The `_isUnauthorized` flag set during that
 * check is read by the later lifecycle steps, so they do not redirect again. Rendering always
 * shows the navigation header, followed by the backup list or the history list depending on the
 * exact current path.
 */
using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Headers;
using Discovery.Client.Components.OnlineBackups;
using Discovery.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Pages;

[Route("/logiciels-services/sauvegarde-en-ligne")]
[Route("/logiciels-services/sauvegarde-en-ligne/{Page}")]
public partial class OnlineBackup : ComponentBase, IWithBreadcrumbPage, IWithHeaderPage
{
    private const string PageNavHeaderKey = "OnlineBackupPageNavHeader";

    [Inject] private IStringLocalizer<OnlineBackup> Loc { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;
    [Inject] private IAuthorizationService AuthorizationService { get; set; } = null!;
    [Inject] public INavigationService NavigationService { get; set; } = null!;
    [Inject] public IHeaderNavigationLinkService HeaderNavigationLinkService { get; set; } = null!;
    [CascadingParameter] private Task<AuthenticationState> AuthenticationStateTask { get; set; } = null!;
    [Parameter] public string? Page { get; set; }

    public List<HeaderNavigationLink> NavigationLinks { get; set; } = new();

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Clearing before the Set calls leaves only the keys written here, followed by a single
        // Refresh once all of them are in place.
        ViewBag.Clear();
        ViewBag.Set("Title", Loc["Title"].ToString());
        ViewBag.Set("HeaderClass", "img");
        ViewBag.Set("TitleClass", "title-light");
        ViewBag.Set("ImageUrl", "/images/header-online-backup-img.jpg");
        ViewBag.Set("ContentAdditionalClass", "model-list");
        ViewBag.Refresh();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // The policy check comes first so that an unauthorized user never triggers the breadcrumb
        // and link setup or the redirect below.
        await ApplyPolicy();
        if (_isUnauthorized)
            return;
        await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
        await ((IWithHeaderPage)this).SetupNavigationLinks();
        // The first header link decides where the page lands: if its Href differs from
        // `PageUrls.OnlineBackup` the user is sent there, while an empty list or a null Href
        // leaves the current address unchanged.
        var renewNavLink = NavigationLinks.FirstOrDefault();
        if (renewNavLink?.Href is { } url)
        {
            if (url != PageUrls.OnlineBackup)
                NavigationManager.NavigateTo(url);
        }
    }

    /// <summary>
    /// Blazor runs this only after `OnInitializedAsync` has completed, so `_isUnauthorized` already
    /// holds the policy result.
    /// </summary>
    protected override void OnParametersSet()
    {
        // Reached through the route without the `{Page}` segment; redirecting here would otherwise
        // override the unauthorized redirect.
        if (string.IsNullOrWhiteSpace(Page) && !_isUnauthorized)
        {
            NavigationManager.NavigateTo(PageUrls.OnlineBackup);
        }
    }

    private async Task ApplyPolicy()
    {
        var authentificationState = await AuthenticationStateTask;
        var user = authentificationState.User;
        var result = await AuthorizationService.AuthorizeAsync(user, "OnlineBackupPolicy");
        if (!result.Succeeded)
        {
            _isUnauthorized = true;
            NavigationManager.NavigateTo(PageUrls.Unauthorized);
        }
    }

    /// <summary>
    /// Set only by `ApplyPolicy`; it stays false until the policy check has failed.
    /// </summary>
    private bool _isUnauthorized;

    public Task<string> Url => Task.FromResult(PageUrls.OnlineBackupBase);

    public Task<string> Title => Task.FromResult(Loc["BreadcrumbTitle"]!.Value);

    public IEnumerable<string> AllowedAncestorUrls
    {
        get
        {
            yield return PageUrls.Home;
        }
    }

    /// <summary>
    /// Prefixing "/" to the base-relative path makes it comparable with the `PageUrls` values
    /// tested in `BuildRenderTree`.
    /// </summary>
    private string currentRelativePathUrl => "/" + NavigationManager.ToBaseRelativePath(NavigationManager.Uri);

    public string PageName => nameof(OnlineBackup);

    /// <summary>
    /// Null means the header links are built without URL arguments.
    /// </summary>
    public Dictionary<string, object[]>? GetHeaderUrlArguments() => null;

    /// <summary>
    /// One entry per header link key, each with an empty attribute set.
    /// </summary>
    public Dictionary<string, Dictionary<string, object>> GetHeaderAttributes()
    {
        return new Dictionary<string, Dictionary<string, object>>
        {
            { "OnlineBackup", new() },
            { "OnlineBackupHistory", new() }
        };
    }

    /// <summary>
    /// The history and backup lists use different sequence numbers (2 and 3) because they sit in
    /// separate branches; a path matching neither constant renders only the header.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageNavHeader>(0);
        builder.AddAttribute(1, "Links", NavigationLinks);
        // The fixed key lets the diff keep the same header instance across renders.
        builder.SetKey(PageNavHeaderKey);
        builder.CloseComponent();

        var path = currentRelativePathUrl;
        if (path == PageUrls.OnlineBackupHistory)
        {
            builder.OpenComponent<OnlineBackupHistoryList>(2);
            builder.CloseComponent();
        }
        else if (path == PageUrls.OnlineBackup)
        {
            builder.OpenComponent<OnlineBackupList>(3);
            builder.CloseComponent();
        }
    }
}
