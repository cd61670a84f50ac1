/*
 * Serves the trial-versions page, which sits behind an authorization policy. During initialization
 * it resets the shared ViewBag with the page title and header styling, then sets up the breadcrumb
 * and then the header navigation links. If no Page segment is given, it redirects to the online
 * trial-versions URL. Its hand-written render tree always draws the navigation header, and draws
 * the online trial component only for the "saas" page. That component receives the query-string
 * values and a delete-folder modal template that is also built in code.
 */
#region Using

using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Modals;
using Discovery.Client.Services;
using Privivan.Blazor.Components.DataGrid;
using Privivan.Common.Paginate;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using SubscriptionsDtos;
using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Enumerations;
using Discovery.Client.Components.Headers;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.Users;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq;

#endregion Using

namespace Discovery.Client.Pages;

#region Routes

// The first route leaves Page null, which triggers the redirect in OnParametersSet, and the second
// route fills Page from the last segment.
[Authorize("TrialVersionsPolicy")]
[Route("/logiciels-services/mes-versions-essai")]
[Route("/logiciels-services/mes-versions-essai/{Page}")]
#endregion Routes

#region Class

public partial class TrialVersions : ComponentBase, IWithBreadcrumbPage, IWithHeaderPage
{
    /// <summary>
    /// Used with SetKey so the header component keeps the same identity whenever the tree is
    /// rebuilt.
    /// </summary>
    private const string PageNavHeaderKey = "TrialVersionsPageNavHeader";

    [Inject] private NavigationManager NavigationManager { get; set; } = default!;
    [Inject] private IStringLocalizer<TrialVersions> Loc { get; set; } = default!;
    [Inject] public INavigationService NavigationService { get; set; } = default!;
    [Inject] public IHeaderNavigationLinkService HeaderNavigationLinkService { get; set; } = default!;

    [Parameter] public string? Page { get; set; }
    /// <summary>
    /// These query-string values are null when absent and are forwarded unchanged to the online
    /// trial component.
    /// </summary>
    [SupplyParameterFromQuery(Name = "shortname")] public string? ShortName { get; set; }
    [SupplyParameterFromQuery(Name = "from")] public string? QueryFrom { get; set; }
    [SupplyParameterFromQuery(Name = "hash")] public string? DemoHash { get; set; }

    public List<HeaderNavigationLink> NavigationLinks { get; set; } = new();

    #region Methods

    /// <summary>
    /// The on initialized.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();
        // The bag is cleared first and filled with title and styling keys, and only then
        // refreshed, so the refresh sees the complete set for this page.
        BusinessLogic.ViewBag.Clear();
        BusinessLogic.ViewBag.Set("Title", Loc["Title"].ToString());
        ViewBag.Set("HeaderClass", "img");
        ViewBag.Set("TitleClass", "title-light");
        ViewBag.Set("ImageUrl", "/images/header-trial-versions-online.jpg");
        ViewBag.Set("ContentAdditionalClass", "model-list");
        ViewBag.Refresh();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // The casts select the interface members; the breadcrumb is set up and awaited before the
        // navigation links.
        await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
        await ((IWithHeaderPage)this).SetupNavigationLinks();
    }

    /// <summary>
    /// The on parameters set.
    /// </summary>
    protected override void OnParametersSet()
    {
        // A null, empty or whitespace Page, as given by the bare route, sends the user to the
        // online trial URL; rendering still proceeds with the header alone.
        if (string.IsNullOrWhiteSpace(Page))
        {
            NavigationManager.NavigateTo(Discovery.BusinessLogic.Services.PageUrls.TrialVersionsOnLine);
            return;
        }
    }

    #endregion Methods

    #region Rendering

    /// <summary>
    /// Sequence numbers are fixed literals (0–6 here, 7–21 in the fragment builders) so the diffing
    /// can match frames between renders. The trial component appears only when Page is exactly
    /// "saas", compared case-sensitively; any other non-blank value shows just the header.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageNavHeader>(0);
        builder.AddAttribute(1, "Links", NavigationLinks);
        builder.SetKey(PageNavHeaderKey);
        builder.CloseComponent();
        if (Page == "saas")
        {
            builder.OpenComponent<Discovery.Client.Components.TrialVersions.TrialVersionsOnLine>(2);
            builder.AddAttribute(3, "PreselectedShortName", ShortName);
            builder.AddAttribute(4, "QueryFrom", QueryFrom);
            builder.AddAttribute(5, "DemoHash", DemoHash);
            // The cast turns the method group into the typed template delegate the child expects.
            builder.AddAttribute(6, "DeleteFolderTemplate", (RenderFragment<IModalOptions>)BuildDeleteFolderTemplate);
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Wraps the modal body in a fixed cascading value, so descendants receive these options
    /// without subscribing to changes.
    /// </summary>
    private RenderFragment BuildDeleteFolderTemplate(IModalOptions options) => builder =>
    {
        builder.OpenComponent<CascadingValue<IModalOptions>>(7);
        builder.AddAttribute(8, "IsFixed", true);
        builder.AddAttribute(9, "Value", options);
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(content => BuildDeleteFolderContent(content, options)));
        builder.CloseComponent();
    };

    private void BuildDeleteFolderContent(RenderTreeBuilder builder, IModalOptions options)
    {
        // The options are expected to be the collapsible-list kind, whose items feed the list and
        // both messages.
        var listOptions = options as ModalOptionsCollapsibleList;
        builder.OpenElement(11, "span");
        builder.AddAttribute(12, "class", "modal-min-width");
        builder.OpenComponent<ModalContentlDeleteList>(13);
        builder.AddAttribute(14, "Id", InputHelper.CreateId("foldersDelete", null));
        builder.AddAttribute(15, "GroupByGroupName", true);
        builder.AddAttribute(16, "Collapsed", true);
        builder.AddAttribute(17, "Header", (string)Loc["DeleteFolderModalCollapsibleListTitle"]);
        builder.AddAttribute(18, "CollapsibleListItems", listOptions.CollapsibleListItems);
        builder.AddAttribute(19, "BtnSizeclass", CollapsibleBtnSize.l.ToString());
        // Fills {0} with the item count, so three items give the plural message with 3, while the
        // single-item text below uses the first item's Value.
        builder.AddAttribute(20, "StringDeleteMultipleItems", string.Format((string)Loc["ModalContentDeleteFoldersMessage"], listOptions.CollapsibleListItems.Count));
        builder.AddAttribute(21, "StringDeleteOneItem", string.Format((string)Loc["ModalContentDeleteFolderMessage"], listOptions.CollapsibleListItems.First().Value));
        builder.CloseComponent();
        builder.CloseElement();
    }

    #endregion Rendering

    #region IWithBreadcrumbPage

    /// <summary>
    /// Both values are ready at once and are wrapped in completed tasks to fit the asynchronous
    /// interface.
    /// </summary>
    public Task<string> Url => Task.FromResult(Discovery.BusinessLogic.Services.PageUrls.TrialVersionsBase);
    public Task<string> Title => Task.FromResult(Loc["BreadcrumbTitle"].Value);
    public IEnumerable<string> AllowedAncestorUrls
    {
        get
        {
            yield return Discovery.BusinessLogic.Services.PageUrls.Home;
        }
    }

    public string PageName => "TrialVersionsBase";

    #endregion IWithBreadcrumbPage

    #region IWithHeaderPage

    public Dictionary<string, object[]> GetHeaderUrlArguments()
    {
        // No URL arguments are supplied for the header links.
        return null;
    }

    /// <summary>
    /// A new dictionary is built on each call, with one empty attribute set for each of the two
    /// header link keys.
    /// </summary>
    public Dictionary<string, Dictionary<string, object>> GetHeaderAttributes()
    {
        return new Dictionary<string, Dictionary<string, object>>
        {
            ["TrialVersionsLicence"] = new Dictionary<string, object>(),
            ["TrialVersionsOnLine"] = new Dictionary<string, object>(),
        };
    }
    #endregion IWithHeaderPage
}

#endregion Class
