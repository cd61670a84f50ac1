/*
 * Blazor page for the e-learning route that first clears and refills shared header view data
 * (title, CSS classes, header image), then asynchronously sets up its breadcrumb and header
 * navigation links through its two page interfaces.
 */
using Privivan.Blazor.Components.DataGrid;
using Microsoft.Extensions.Localization;
using Discovery.BusinessLogic.Services;
using Privivan.Common.Paginate;
using Discovery.Client.Services;
using Microsoft.AspNetCore.Components;
using Discovery.BusinessLogic;

namespace Discovery.Client.Pages;
[Route("/formations/e-learning")]
public partial class Elearning : ComponentBase, IWithBreadcrumbPage, IWithHeaderPage
{
    [Inject] public INavigationService NavigationService { get; set; } = default!;
    [Inject] public IHeaderNavigationLinkService HeaderNavigationLinkService { get; set; } = default!;
    [Inject] private IStringLocalizer<Elearning> Loc { get; set; } = default!;
    public List<HeaderNavigationLink> NavigationLinks { get; set; } = new();

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // Cleared first so the page starts from only the keys set below, and Refresh runs once
        // after every Set.
        ViewBag.Clear();
        ViewBag.Set(key: "Title", Loc["Title"].ToString());
        ViewBag.Set(key: "HeaderClass", "img");
        ViewBag.Set(key: "TitleClass", "title-light");
        ViewBag.Set(key: "ImageUrl", "/images/header-trial-versions-online.jpg");
        ViewBag.Set(key: "ContentAdditionalClass", "model-list");
        ViewBag.Refresh();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Each setup is awaited in turn, the breadcrumb before the navigation links, and the casts
        // call them through the interface types.
        await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
        await ((IWithHeaderPage)this).SetupNavigationLinks();
    }

    /// <summary>
    /// Fixed values are wrapped in already-completed tasks to fit the asynchronous members.
    /// </summary>
    public Task<string> Url => Task.FromResult(PageUrls.Elearning);

    public Task<string> Title => Task.FromResult(Loc["BreadcrumbTitle"].Value);

    public IEnumerable<string> AllowedAncestorUrls
    {
        get
        {
            // Only the home page is yielded as an allowed ancestor.
            yield return PageUrls.Home;
        }
    }
    public string PageName => "Elearning";

    public Dictionary<string, object[]> GetHeaderUrlArguments()
    {
        // Returns null rather than an empty dictionary, so no header URL arguments are given.
        return null;
    }

    public Dictionary<string, Dictionary<string, object>> GetHeaderAttributes()
    {
        return null;
    }
}
