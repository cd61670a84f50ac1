/*
 * Blazor page for prospect trial versions, open only to users who satisfy "RvdOrExpertPolicy". On
 * initialization it writes the title and style values, registers its breadcrumb under the home
 * page, and then renders the shared trial versions component with `IsProspect` set to true.
 */
using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.CustomerManagement.DetailTrialVersionsTab;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Pages;

[Authorize("RvdOrExpertPolicy")]
[Route("/prospects/versions-essai")]
public partial class ProspectTrialVersion : ComponentBase, IWithBreadcrumbPage
{
    [Inject] private IStringLocalizer<ProspectTrialVersion> Loc { get; set; } = default!;
    [Inject] public INavigationService NavigationService { get; set; } = default!;

    protected override void OnInitialized()
    {
        // Clear runs before the Set calls so that only these three keys remain; this page sets no
        // image or header class.
        ViewBag.Clear();
        ViewBag.Set("Title", Loc["ProspectTrialTitle"].ToString());
        ViewBag.Set("TitleClass", "title-dark");
        ViewBag.Set("ContentAdditionalClass", "without-background");
        ViewBag.Refresh();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
    }

    public Task<string> Url => Task.FromResult(PageUrls.ProspectsTrials);

    public Task<string> Title => Task.FromResult(Loc["BreadcrumbTitle"]!.Value);

    public IEnumerable<string> AllowedAncestorUrls
    {
        get
        {
            yield return PageUrls.Home;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CustomerManagementDetailTrialVersions>(0);
        // The same component serves customer details; true switches it to prospect mode.
        builder.AddAttribute(1, "IsProspect", true);
        builder.CloseComponent();
    }
}
