/*
 * Renders the folders launcher page for authorized users: a document title, the navigation header
 * and the MyFoldersLauncher component. OnInitialized resets the shared ViewBag header values with
 * a localized title, and OnInitializedAsync then sets up the header links through IWithHeaderPage.
 * The page gives the header no URL arguments and no attributes.
 */
using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Services;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web.Extensions.Head;
using Microsoft.AspNetCore.Authorization;
using Discovery.Client.Components.Headers;
using Discovery.Client.Components.Saas;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Pages;

[Authorize]
[Route("/saas-launcher")]
public class SaasLauncher : ComponentBase, IWithHeaderPage
{

    [Inject] private IStringLocalizer<SaasLauncher> Loc { get; set; } = null!;
    [Inject] public IHeaderNavigationLinkService HeaderNavigationLinkService { get; set; } = null!;
    [Inject] private INavigationService NavigationService { get; set; } = null!;
    

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // The indexer returns a LocalizedString, converted implicitly to string here.
        string titlePage = Loc["Title"];
            
        // Clearing first drops header values left by the previous page; Refresh runs only once all
        // values for this page are set.
        ViewBag.Clear();
        ViewBag.Set("Title", titlePage);
        ViewBag.Set("HeaderClass", "img");
        ViewBag.Set("TitleClass", "title-light");
        ViewBag.Set("ImageUrl", "/images/header-img.jpg");
        ViewBag.Set("ContentAdditionalClass", "model-list");
        ViewBag.Refresh();
    }
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await ((IWithHeaderPage)this).SetupNavigationLinks();
    }
    //Header navigation links

    public string PageName => "SaasLauncher";
    public List<HeaderNavigationLink> NavigationLinks { get; set; } = null!;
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
        // Uses the "TitlePage" key, distinct from the "Title" key used for the ViewBag header, so
        // the document title and the header text can differ.
        builder.AddAttribute(1, "Value", (string)Loc["TitlePage"]);
        builder.CloseComponent();
        // Literal newlines placed between the components.
        builder.AddMarkupContent(2, "\n\n");
        builder.OpenComponent<PageNavHeader>(3);
        builder.AddAttribute(4, "Links", (IEnumerable<HeaderNavigationLink>)NavigationLinks);
        builder.CloseComponent();
        builder.AddMarkupContent(5, "\n\n");
        builder.OpenComponent<MyFoldersLauncher>(6);
        builder.CloseComponent();
    }
}
