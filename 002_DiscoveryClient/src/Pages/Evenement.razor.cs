/*
 * Blazor page that loads event articles from the event service and renders each article's section
 * HTML, with a toggle between upcoming and past events. On initialization it reads the current
 * media queries, subscribes to their changes and sets the page title, CSS classes and breadcrumb,
 * and each parameter set loads events for the current offset, page size and toggle state. The
 * desktop layout pages through results with a page-size selector and a pagination control, while
 * the mobile layout grows the page size with a "show more" button. Every change refetches through
 * the same GetEventAsync call, and Dispose removes the media-query subscription.
 */
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Buttons;
using Discovery.Client.Components.Spacers;
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.ToggleSwitches;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Http;
using ZalnoMex.Blazor.MVVM;
using System.Collections.Generic;
using Discovery.BusinessLogic;
using Discovery.Client.Helpers;
using Discovery.Services.CmsService;
using Privivan.Common.Paginate;
using Microsoft.Extensions.Localization;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using CallToActionButton = Privivan.Blazor.Components.CallToAction.CallToAction;
using HeadTitle = Microsoft.AspNetCore.Components.Web.Extensions.Head.Title;

namespace Discovery.Client.Pages;

[Route("/activite/evenements/")]
[Route("/ressources/evenements/")]
public partial class Evenement : ComponentBase, IWithBreadcrumbPage, IDisposable
{
    #region Services
    [Inject] private IEventService eventService { get; set; } = default!;
    [Inject] public INavigationService NavigationService { get; set; } = default!;
    [Inject] private IAuthorizationService AuthorizationService { get; set; } = default!;
    [Inject] private IMediaQueriesService MediaQueriesService { get; set; } = default!;
    [Inject] private IStringLocalizer<Evenement> Loc { get; set; } = default!;
    [CascadingParameter] private Task<AuthenticationState> authenticationStateTask { get; set; } = default!;
    #endregion

    #region Fields/Variables
    /// <summary>
    /// Added as a valueless attribute on each rendered element so that styles keyed on this scope
    /// attribute match the hand-built markup.
    /// </summary>
    private const string CssScope = "b-91xgjocwrv";
    /// <summary>
    /// Step added to ItemsPerPage on each "show more" click, for example 10 becomes 20.
    /// </summary>
    private const int ItemsPerPageShowMore = 10;
    /// <summary>
    /// Choices offered by the page-size selector; ItemsPerPage starts at the first of these values.
    /// </summary>
    private readonly int[] _paginationIntValues = DatagridHelper.PaginationStartValues;
    /// <summary>
    /// Kept as one instance so the pagination control receives the same cascaded object on every
    /// render.
    /// </summary>
    private readonly DataGridOptions _options = new();
    #endregion

    #region Property
    private MediaQueries MediaQueries { get; set; } = default!;
    private PaginatedResponse<ArticleCmsModel> Articles { get; set; } = new();
    /// <summary>
    /// True requests past events: the toggle's ActiveText is the past-events label and its
    /// DisableText the upcoming label.
    /// </summary>
    private bool PasteEvent { get; set; }
    /// <summary>
    /// Zero-based offset of the first requested item, derived as (PageNumber - 1) * ItemsPerPage;
    /// page 3 at 10 per page gives 20.
    /// </summary>
    private int IndexItem { get; set; }
    private int ItemsPerPage { get; set; } = DatagridHelper.PaginationStartValues[0];
    private int PageNumber { get; set; } = 1;
    #endregion

    #region Methods
    /// <summary>
    /// Keeps the current offset and page size, so switching between upcoming and past refetches the
    /// same window. Because the method is async void, the event callback returns at the await,
    /// before Articles is replaced, so StateHasChanged is needed to render the new data.
    /// </summary>
    private async void PasteEventChanged(bool pasteEvent)
    {
        PasteEvent = pasteEvent;
        Articles = await eventService.GetEventAsync("evenements", IndexItem, ItemsPerPage, PasteEvent);
        StateHasChanged();
    }

    /// <summary>
    /// Recomputes the offset for the new size while keeping the current page number, so page 2 with
    /// 25 items per page starts at item 25.
    /// </summary>
    private async void ItemsPerPageChanged(int itemCount)
    {
        ItemsPerPage = itemCount;
        IndexItem = (PageNumber - 1) * ItemsPerPage;
        Articles = await eventService.GetEventAsync("evenements", IndexItem, ItemsPerPage, PasteEvent);
        StateHasChanged();
    }

    /// <summary>
    /// Page numbers from the pagination control are treated as one-based: page 1 gives offset 0.
    /// </summary>
    private async void PageNumberChanged(int pageNumber)
    {
        PageNumber = pageNumber;
        IndexItem = (PageNumber - 1) * ItemsPerPage;
        Articles = await eventService.GetEventAsync("evenements", IndexItem, ItemsPerPage, PasteEvent);
        StateHasChanged();
    }

    /// <summary>
    /// MediaQueries must be set here because BuildRenderTree reads IsMobile on the first render.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();
        MediaQueries = MediaQueriesService.GetMediaQueries();
        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
    }

    /// <summary>
    /// Replaces the stored media queries and re-renders, so a viewport change switches between the
    /// desktop and mobile layouts.
    /// </summary>
    private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
    {
        MediaQueries = mediaQueries;
        StateHasChanged();
    }

    /// <summary>
    /// Removes the handler so the service no longer calls into this page after it is disposed.
    /// </summary>
    public void Dispose()
    {
        MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
    }

    /// <summary>
    /// Clears values left in the ViewBag before setting this page's title and CSS classes, calls
    /// Refresh only after all of them are set, then calls SetupBreadcrumb through the
    /// IWithBreadcrumbPage interface.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        ViewBag.Clear();
        ViewBag.Set("Title", Loc["Title"].ToString());
        ViewBag.Set("TitleClass", "title-dark");
        ViewBag.Set("ContentAdditionalClass", "without-background");
        ViewBag.Refresh();
        await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
    }

    /// <summary>
    /// Fetches with the current offset, size and toggle state each time parameters are set, so the
    /// list is filled before rendering continues.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        Articles = await eventService.GetEventAsync("evenements", IndexItem, ItemsPerPage, PasteEvent);
    }

    /// <summary>
    /// Every read starts a new policy evaluation; nothing is cached.
    /// </summary>
    public Task<string> Url => GetUrlAsync();

    /// <summary>
    /// Users who fail RvdOrExpertPolicy get the resources URL and all others the activity URL,
    /// matching the two routes declared on this page.
    /// </summary>
    private async Task<string> GetUrlAsync() => await ApplyPolicy("RvdOrExpertPolicy") == false
        ? PageUrls.RessourcesEvenement
        : PageUrls.ActiviteEvenement;

    public Task<string> Title => Task.FromResult(Loc["BreadcrumbTitle"].Value);

    /// <summary>
    /// Home is the only ancestor this page yields for its breadcrumb.
    /// </summary>
    public IEnumerable<string> AllowedAncestorUrls
    {
        get
        {
            yield return PageUrls.Home;
        }
    }

    /// <summary>
    /// Waits for the cascaded authentication state, evaluates the named policy for its user, and
    /// returns only the Succeeded flag.
    /// </summary>
    private async Task<bool> ApplyPolicy(string policyName)
    {
        var user = (await authenticationStateTask).User;
        return (await AuthorizationService.AuthorizeAsync(user, policyName)).Succeeded;
    }

    /// <summary>
    /// Leaves IndexItem unchanged, so the list grows from the same offset: at offset 0, 10 items
    /// per page becomes a request for the first 20.
    /// </summary>
    private async Task ShowMoreItems()
    {
        ItemsPerPage += ItemsPerPageShowMore;
        Articles = await eventService.GetEventAsync("evenements", IndexItem, ItemsPerPage, PasteEvent);
        StateHasChanged();
    }

    /// <summary>
    /// Builds two layouts: the desktop branch returns early, and the mobile markup follows it.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<HeadTitle>(0);
        builder.AddAttribute(1, "Value", (string)Loc["TitlePage"]);
        builder.CloseComponent();

        if (!MediaQueries.IsMobile)
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "centered-position");
            builder.AddAttribute(4, CssScope);
            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class", "event-label");
            builder.AddAttribute(7, CssScope);
            builder.AddContent(8, (string)Loc["Event"]);
            builder.CloseElement();
            builder.OpenComponent<ToggleSwitchText>(9);
            builder.AddAttribute(10, "DisableText", (string)Loc["EventComing"]);
            builder.AddAttribute(11, "ActiveText", (string)Loc["EventPass"]);
            // Created with this component as receiver, so a toggle change runs PasteEventChanged
            // with the new boolean.
            builder.AddAttribute<bool>(12, "ValueChanged", EventCallback.Factory.Create<bool>(this, PasteEventChanged));
            builder.AddAttribute(13, "Value", PasteEvent);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(14, "\n    ");

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "list-header");
            builder.AddAttribute(17, CssScope);
            builder.OpenComponent<DataGridPageEntries>(18);
            builder.AddAttribute(19, "Label", (string)Loc["ElementPerPage"]);
            builder.AddAttribute(20, "ItemsPerPage", _paginationIntValues);
            builder.AddAttribute<int>(21, "ItemsPerPageChanged", EventCallback.Factory.Create<int>(this, ItemsPerPageChanged));
            builder.AddAttribute(22, "ShowAllPagesSwitch", (bool?)false);
            builder.AddAttribute(23, "ItemsCount", Articles.TotalItems);
            builder.CloseComponent();
            builder.CloseElement();

            // An empty result shows the localized "no event" message; otherwise each section's
            // SecFileData is inserted as raw HTML through MarkupString rather than as encoded
            // text.
            if (Articles.Datas.Any())
            {
                foreach (var article in Articles.Datas)
                {
                    foreach (var section in article.Section)
                    {
                        builder.AddContent(24, (MarkupString)section.SecFileData);
                    }
                }
            }
            else
            {
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "centered-position");
                builder.AddAttribute(27, CssScope);
                builder.AddContent(28, (string)Loc["NoEvent"]);
                builder.CloseElement();
            }

            // Wraps the pagination control in a CascadingValue so it receives _options.
            builder.OpenComponent<CascadingValue<DataGridOptions>>(29);
            builder.AddAttribute(30, "Value", _options);
            builder.AddAttribute(31, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.OpenElement(32, "div");
                childBuilder.AddAttribute(33, "class", "datagrid-container-extended");
                childBuilder.AddAttribute(34, CssScope);
                childBuilder.OpenComponent<DataGridPagination>(35);
                // Limits the pagination control to at most 9 page elements; it gets the total
                // count and current page size to compute the page count.
                childBuilder.AddAttribute(36, "MaxPaginationElement", 9);
                childBuilder.AddAttribute(37, "ItemsCount", Articles.TotalItems);
                childBuilder.AddAttribute(38, "ItemsPerPage", ItemsPerPage);
                childBuilder.AddAttribute<int>(39, "PageChanged", EventCallback.Factory.Create<int>(this, PageNumberChanged));
                childBuilder.CloseComponent();
                childBuilder.CloseElement();
            }));
            builder.CloseComponent();
            // Stops here so the mobile markup below is not added to the desktop layout.
            return;
        }

        // Mobile layout: only the toggle, the list and a "show more" button, without a page-size
        // selector or pagination.
        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "centered-position");
        builder.AddAttribute(42, CssScope);
        builder.OpenComponent<ToggleSwitchText>(43);
        builder.AddAttribute(44, "DisableText", (string)Loc["EventComing"]);
        builder.AddAttribute(45, "ActiveText", (string)Loc["EventPass"]);
        builder.AddAttribute<bool>(46, "ValueChanged", EventCallback.Factory.Create<bool>(this, PasteEventChanged));
        builder.AddAttribute(47, "Value", PasteEvent);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(48, "\n    ");

        builder.OpenComponent<Spacer3>(49);
        builder.AddAttribute(50, "Vertical", true);
        builder.CloseComponent();

        if (Articles.Datas.Any())
        {
            foreach (var article in Articles.Datas)
            {
                foreach (var section in article.Section)
                {
                    builder.AddContent(51, (MarkupString)section.SecFileData);
                }
            }
        }
        else
        {
            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "centered-position");
            builder.AddAttribute(54, CssScope);
            builder.AddContent(55, (string)Loc["NoEvent"]);
            builder.CloseElement();
        }

        // The button appears only while more items exist than are requested: 35 total with 30
        // requested shows it, while 30 of 30 hides it.
        if (Articles.TotalItems > ItemsPerPage)
        {
            builder.OpenComponent<Spacer3>(56);
            builder.AddAttribute(57, "Vertical", true);
            builder.CloseComponent();
            builder.AddMarkupContent(58, "\n        ");
            builder.OpenComponent<CallToActionButton>(59);
            builder.AddAttribute(60, "CtaText", (string)Loc["ShowMoreEvent"]);
            builder.AddAttribute(61, "CtaStyle", (CtaStyle?)CtaStyle.Secondary);
            builder.AddAttribute(62, "OnClick", EventCallback.Factory.Create(this, ShowMoreItems));
            builder.AddAttribute(63, "CtaType", CtaType.Button);
            builder.AddAttribute(64, "CtaSize", CtaSize.Block);
            builder.CloseComponent();
        }

        // Passes the name "BackToTopReference" as the scrolling container the button uses.
        builder.OpenComponent<BackToTopButton>(65);
        builder.AddAttribute(66, "ScrollingContenaire", "BackToTopReference");
        builder.CloseComponent();
    }
    #endregion
}
