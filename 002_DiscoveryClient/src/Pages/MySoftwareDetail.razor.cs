/*
 * Shows the detail page for one licensed software or service, chosen by the integer licence in the
 * route, to signed-in users only. On init it sets page-level ViewBag entries, takes a media-query
 * snapshot and subscribes to its changes, fills the software cache from the service when empty,
 * then looks up the model by licence. A miss navigates to the not-found page; a hit sets the title
 * and completes the task behind the breadcrumb Title property. The hand-written render tree shows
 * a loader until the model and media queries are both set. It then builds either mobile
 * collapsible sections or an inline desktop layout, hiding setup, download and component sections
 * for SaaS or web products.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.Client.Components.SoftwareDetail;
using Discovery.Client.Components.SoftwareDetail.SoftwareDownload;
using Discovery.Client.Shared;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web.Extensions.Head;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Pages
{
    [Authorize]
    [Route("/logiciels-services/mes-logiciels/detail-logiciel/{Licence:int}")]
    public partial class MySoftwareDetail
        : ComponentBase, IWithBreadcrumbPage, IDisposable
    {
        [Inject] private IStringLocalizer<MySoftwareDetail> Loc { get; set; } = default!;
        [Inject] private IJSRuntime JSRuntime { get; set; } = default!;
        [Inject] private IMediaQueriesService MediaQueriesService { get; set; } = default!;
        /// <summary>
        /// Filled from the software service only when empty, then read by licence key; later visits
        /// reuse whatever entries are already in it.
        /// </summary>
        [Inject] private ISoftwareAndServiceCache SoftwareAndServiceCache { get; set; } = default!;
        [Inject] private ISoftwaresAndServicesService SoftwaresAndServicesService { get; set; } = default!;
        [Inject] public INavigationService NavigationService { get; set; } = default!;

        /// <summary>
        /// Bound from the route segment; the int constraint means a non-numeric segment never
        /// reaches this page.
        /// </summary>
        [Parameter] public int Licence { get; set; }

        /// <summary>
        /// Completed only once the model is found, so anything awaiting Title waits until the
        /// article label is known; TrySetResult keeps a second completion from throwing.
        /// </summary>
        private readonly TaskCompletionSource<string> _titleLoadedTcs;
        /// <summary>
        /// Null until OnInitializedAsync reads the first snapshot, then replaced whenever the
        /// service raises its change event.
        /// </summary>
        private MediaQueries? MediaQueries;
        private SoftwaresAndServicesModel? _mySoftwareAndServicesModel;
        private ErrorScrollerHandle _errorScrollerHandleMySoftwareDetail = default!;
        /// <summary>
        /// Captured by the mobile render fragments and null until the mobile layout has rendered;
        /// the setup one stays null for SaaS or web products, whose setup section is never built.
        /// </summary>
        private NavMenuMobile? _mobileSoftwareInfoNavMenuMobile;
        private NavMenuMobile? _mobileSoftwareSetupNavMenuMobile;
        private NavMenuMobile? _mobileSoftwareDownloadAndHelpNavMenuMobile;
        private NavMenuMobile? _mobileSoftwareComponentsNavMenuMobile;

        public MySoftwareDetail()
        {
            _titleLoadedTcs = new TaskCompletionSource<string>();
        }

        /// <summary>
        /// Stays true while the licence lookup fails, so the loader keeps showing while navigation
        /// to the not-found page happens.
        /// </summary>
        private bool IsLoading
            => _mySoftwareAndServicesModel is null
               || MediaQueries is null;

        /// <summary>
        /// Appended to "page-loading-area ", giving "page-loading-area loaded" once both values are
        /// set and "page-loading-area " before.
        /// </summary>
        private string LoadedClass
            => IsLoading ? string.Empty : "loaded";

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Runs synchronously before the async load, so the title class is set for the first
            // render.
            ViewBag.Clear();
            ViewBag.Set("TitleClass", "title-dark");
            ViewBag.Refresh();

            _errorScrollerHandleMySoftwareDetail =
                new ErrorScrollerHandle(JSRuntime);
        }

        /// <summary>
        /// Order matters: the media snapshot and subscription come first, the cache is filled
        /// before the lookup, and the title task is completed before breadcrumb setup.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            MediaQueries = MediaQueriesService.GetMediaQueries();
            // Removed again in Dispose; without that the service would keep a reference to this
            // page and call into it after disposal.
            MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;

            // Checked once against the initial snapshot; the change handler re-renders but doesn't
            // revisit this ViewBag entry.
            if (MediaQueries.IsDesktop)
            {
                ViewBag.Set("ContentAdditionalClass", "without-background");
                ViewBag.Refresh();
            }

            // Only an empty cache triggers a service call; a cache that holds other licences but
            // not this one is not reloaded, and the lookup then fails.
            if (SoftwareAndServiceCache.IsEmpty())
            {
                var softwareAndServices = await SoftwaresAndServicesService.GetAsync(null);
                // Materializes the enumerable once so the cache receives a concrete list rather
                // than a lazy sequence.
                var list = softwareAndServices.ToList();
                SoftwareAndServiceCache.AddRange(list);
            }

            // On success the out parameter fills _mySoftwareAndServicesModel, which also ends the
            // loading state.
            if (!SoftwareAndServiceCache.TryGetValue(Licence, out _mySoftwareAndServicesModel))
            {
                await NavigationService.NavigateTo(PageUrls.NotFound);
            }
            else
            {
                ViewBag.Set("Title", _mySoftwareAndServicesModel.ArticleLabel);
                ViewBag.Refresh();

                // Hands the same article label to breadcrumb consumers that are awaiting the Title
                // property.
                _titleLoadedTcs.TrySetResult(_mySoftwareAndServicesModel.ArticleLabel);
            }

            // Called through the interface type so it resolves to the IWithBreadcrumbPage member;
            // on the found path the Title task is already completed by now.
            await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
        }

        /// <summary>
        /// Swaps in the new snapshot and asks for a re-render, which can switch between the mobile
        /// and desktop layouts.
        /// </summary>
        private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
        {
            MediaQueries = mediaQueries;
            StateHasChanged();
        }

        public void Dispose()
        {
            MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
        }

        /// <summary>
        /// Dereferences the model without a check, so it is only valid once loading has finished.
        /// IsSaas picks the help-only label; any other product, web ones included, gets the
        /// help-and-download label.
        /// </summary>
        private string GetCollapsibleLabelForDownloadAndHelp()
            => _mySoftwareAndServicesModel!.IsSaas
                ? Loc["MobileSoftwareHelp"]
                : Loc["MobileSoftwareHelpAndDownload"];

        /// <summary>
        /// Each of these four handlers is wired to a Collapsible's OnMobileShow and expands its
        /// captured NavMenuMobile. They depend on the reference capture having run in an earlier
        /// render.
        /// </summary>
        private void NavMenuMobile_ShowMobileSoftwareInfo()
        {
            _mobileSoftwareInfoNavMenuMobile!.IsCollapsed = false;
        }

        private void NavMenuMobile_ShowMobileSoftwareSetup()
        {
            _mobileSoftwareSetupNavMenuMobile!.IsCollapsed = false;
        }

        private void NavMenuMobile_ShowMobileSoftwareDownloadAndHelp()
        {
            _mobileSoftwareDownloadAndHelpNavMenuMobile!.IsCollapsed = false;
        }

        private void NavMenuMobile_ShowMobileSoftwareComponents()
        {
            _mobileSoftwareComponentsNavMenuMobile!.IsCollapsed = false;
        }

        /// <summary>
        /// Substitutes Licence into the page URL format, e.g. licence 42 gives that format with 42
        /// in its placeholder; wrapped in a completed task to fit the breadcrumb contract.
        /// </summary>
        public Task<string> Url => Task.FromResult(
            string.Format(PageUrls.MySoftwareDetail, Licence));

        public Task<string> Title => _titleLoadedTcs.Task;

        /// <summary>
        /// Yields the home page and then the software list, in that order, as the only breadcrumb
        /// parents accepted for this page.
        /// </summary>
        public IEnumerable<string> AllowedAncestorUrls
        {
            get
            {
                yield return PageUrls.Home;
                yield return PageUrls.MySoftwaresAndServices;
            }
        }

        /// <summary>
        /// Sequence numbers are fixed literals tied to each source position so Blazor's diff can
        /// match frames between renders. When editing, keep each one unique and never compute them.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sets the document head title from the localized TitlePage text, which is separate
            // from the ViewBag title set to the article label.
            builder.OpenComponent<Microsoft.AspNetCore.Components.Web.Extensions.Head.Title>(0);
            builder.AddAttribute(1, "Value", (string)Loc["TitlePage"]);
            builder.CloseComponent();
            builder.AddMarkupContent(2, "\n\n");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "page-loading-area " + LoadedClass);

            if (IsLoading)
            {
                builder.OpenComponent<Loader>(6);
                builder.CloseComponent();
            }
            else
            {
                // Copied into a local so the render-fragment lambdas below close over a non-null
                // reference.
                var model = _mySoftwareAndServicesModel!;

                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "software-detail ");

                // The null-forgiving operator is sound here because IsLoading being false means
                // MediaQueries is set.
                if (MediaQueries!.IsMobile)
                {
                    // On mobile each section is a Collapsible whose content is a fullscreen
                    // NavMenuMobile with its own header and body templates.
                    builder.OpenComponent<Collapsible>(10);
                    builder.AddAttribute(11, "Header", (string)Loc["MobileSoftwareInfo"]);
                    builder.AddAttribute(12, "Id", InputHelper.CreateId("MobileSoftwareInfo", null));
                    // Created through EventCallback.Factory with this as receiver, so Blazor
                    // re-renders this page after the handler runs.
                    builder.AddAttribute(13, "OnMobileShow", EventCallback.Factory.Create(this, NavMenuMobile_ShowMobileSoftwareInfo));
                    builder.AddAttribute(14, "ArrowStyle", IconStyle.Secondary);
                    builder.AddAttribute(15, "IconSize", IconSize.Medium);
                    builder.AddAttribute(16, "DisabledAtiveStyle", true);
                    builder.AddAttribute(17, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<NavMenuMobile>(18);
                        content.AddAttribute(19, "Display", NavMenuDisplay.Fullscreen);
                        content.AddAttribute(20, "class", "mobile-page-ctn");
                        // The body data attribute is "navmenumobile_" followed by the id
                        // InputHelper builds for the section name.
                        content.AddAttribute(21, "BodyDataAttribute", "navmenumobile_" + InputHelper.CreateId("SoftwareInfo", null));
                        content.AddAttribute(22, "HeaderTemplate", (RenderFragment)(header =>
                            header.AddContent(23, (string)Loc["MobileSoftwareInfo"])));
                        content.AddAttribute(24, "BodyTemplate", (RenderFragment)(body =>
                        {
                            body.OpenComponent<SoftwareInfo>(25);
                            body.AddAttribute(26, "Model", model);
                            body.CloseComponent();
                        }));
                        // Stores the rendered NavMenuMobile instance so
                        // NavMenuMobile_ShowMobileSoftwareInfo can expand it later.
                        content.AddComponentReferenceCapture(27, value => _mobileSoftwareInfoNavMenuMobile = (NavMenuMobile)value);
                        content.CloseComponent();
                    }));
                    builder.CloseComponent();

                    // Setup applies only to products that are neither SaaS nor web; for those the
                    // setup collapsible is omitted entirely.
                    if (!model.IsSaas && !model.IsWeb)
                    {
                        builder.OpenComponent<Collapsible>(28);
                        builder.AddAttribute(29, "Header", (string)Loc["MobileSoftwareSetup"]);
                        builder.AddAttribute(30, "Id", InputHelper.CreateId("MobileSoftwareSetup", null));
                        builder.AddAttribute(31, "OnMobileShow", EventCallback.Factory.Create(this, NavMenuMobile_ShowMobileSoftwareSetup));
                        builder.AddAttribute(32, "ArrowStyle", IconStyle.Secondary);
                        builder.AddAttribute(33, "IconSize", IconSize.Medium);
                        builder.AddAttribute(34, "DisabledAtiveStyle", true);
                        builder.AddAttribute(35, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenComponent<NavMenuMobile>(36);
                            content.AddAttribute(37, "Display", NavMenuDisplay.Fullscreen);
                            content.AddAttribute(38, "BodyCssClass", "software-info");
                            content.AddAttribute(39, "class", "mobile-page-ctn");
                            content.AddAttribute(40, "BodyDataAttribute", "navmenumobile_" + InputHelper.CreateId("SoftwareSetup", null));
                            content.AddAttribute(41, "HeaderTemplate", (RenderFragment)(header =>
                                header.AddContent(42, (string)Loc["MobileSoftwareSetup"])));
                            content.AddAttribute(43, "BodyTemplate", (RenderFragment)(body =>
                            {
                                body.OpenComponent<SoftwareSetup>(44);
                                body.AddAttribute(45, "MySoftwareAndServicesModel", model);
                                body.CloseComponent();
                            }));
                            content.AddComponentReferenceCapture(46, value => _mobileSoftwareSetupNavMenuMobile = (NavMenuMobile)value);
                            content.CloseComponent();
                        }));
                        builder.CloseComponent();
                    }

                    builder.OpenComponent<Collapsible>(47);
                    // The same helper supplies both the collapsible header and the menu header, so
                    // the two labels always match.
                    builder.AddAttribute(48, "Header", GetCollapsibleLabelForDownloadAndHelp());
                    builder.AddAttribute(49, "Id", InputHelper.CreateId("MobileSoftwareDownloadAndHelp", null));
                    builder.AddAttribute(50, "OnMobileShow", EventCallback.Factory.Create(this, NavMenuMobile_ShowMobileSoftwareDownloadAndHelp));
                    builder.AddAttribute(51, "ArrowStyle", IconStyle.Secondary);
                    builder.AddAttribute(52, "IconSize", IconSize.Medium);
                    builder.AddAttribute(53, "DisabledAtiveStyle", true);
                    builder.AddAttribute(54, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<NavMenuMobile>(55);
                        content.AddAttribute(56, "Display", NavMenuDisplay.Fullscreen);
                        content.AddAttribute(57, "BodyCssClass", "software-download-section");
                        content.AddAttribute(58, "class", "mobile-page-ctn");
                        content.AddAttribute(59, "BodyDataAttribute", "navmenumobile_" + InputHelper.CreateId("SoftwareDownloadAndHelp", null));
                        content.AddAttribute(60, "HeaderTemplate", (RenderFragment)(header =>
                            header.AddContent(61, GetCollapsibleLabelForDownloadAndHelp())));
                        content.AddAttribute(62, "BodyTemplate", (RenderFragment)(body =>
                        {
                            // Download and components are shown only for products that are neither
                            // SaaS nor web, while the help card below is always rendered.
                            if (!model.IsSaas && !model.IsWeb)
                            {
                                body.OpenComponent<SoftwareDownload>(63);
                                body.AddAttribute(64, "MySoftwareAndServicesModel", model);
                                body.CloseComponent();
                                body.AddMarkupContent(65, "\n                                ");
                                body.OpenComponent<SoftwareComponents>(66);
                                body.AddAttribute(67, "MySoftwareAndServicesModel", model);
                                body.CloseComponent();
                            }

                            body.OpenComponent<SoftwareHelpCard>(68);
                            body.AddAttribute(69, "Model", model);
                            body.CloseComponent();
                        }));
                        content.AddComponentReferenceCapture(70, value => _mobileSoftwareDownloadAndHelpNavMenuMobile = (NavMenuMobile)value);
                        content.CloseComponent();
                    }));
                    builder.CloseComponent();

                    // On mobile this components section hosts SoftwareAddons; SoftwareComponents
                    // is rendered inside the download-and-help section above.
                    builder.OpenComponent<Collapsible>(71);
                    builder.AddAttribute(72, "Header", (string)Loc["MobileSoftwareComponents"]);
                    builder.AddAttribute(73, "Id", InputHelper.CreateId("MobileSoftwareComponents", null));
                    builder.AddAttribute(74, "OnMobileShow", EventCallback.Factory.Create(this, NavMenuMobile_ShowMobileSoftwareComponents));
                    builder.AddAttribute(75, "ArrowStyle", IconStyle.Secondary);
                    builder.AddAttribute(76, "IconSize", IconSize.Medium);
                    builder.AddAttribute(77, "DisabledAtiveStyle", true);
                    builder.AddAttribute(78, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<NavMenuMobile>(79);
                        content.AddAttribute(80, "Display", NavMenuDisplay.Fullscreen);
                        content.AddAttribute(81, "BodyCssClass", "software-component");
                        content.AddAttribute(82, "class", "mobile-page-ctn");
                        content.AddAttribute(83, "BodyDataAttribute", "navmenumobile_" + InputHelper.CreateId("SoftwareComponents", null));
                        content.AddAttribute(84, "HeaderTemplate", (RenderFragment)(header =>
                            header.AddContent(85, (string)Loc["MobileSoftwareComponents"])));
                        content.AddAttribute(86, "BodyTemplate", (RenderFragment)(body =>
                        {
                            body.OpenComponent<SoftwareAddons>(87);
                            body.AddAttribute(88, "SoftwaresAndServicesModel", model);
                            body.CloseComponent();
                        }));
                        content.AddComponentReferenceCapture(89, value => _mobileSoftwareComponentsNavMenuMobile = (NavMenuMobile)value);
                        content.CloseComponent();
                    }));
                    builder.CloseComponent();
                }
                else
                {
                    // The desktop layout renders sections inline with no collapsibles, so the
                    // NavMenuMobile fields and their handlers stay unused here.
                    builder.OpenComponent<SoftwareInfo>(90);
                    builder.AddAttribute(91, "Model", model);
                    builder.CloseComponent();

                    if (!model.IsSaas && !model.IsWeb)
                    {
                        builder.OpenComponent<SoftwareSetup>(92);
                        builder.AddAttribute(93, "MySoftwareAndServicesModel", model);
                        builder.CloseComponent();
                    }

                    // Groups download and help under the same CSS class that the mobile download
                    // menu uses as its body class.
                    builder.OpenElement(94, "div");
                    builder.AddAttribute(95, "class", "software-download-section");
                    if (!model.IsSaas && !model.IsWeb)
                    {
                        builder.OpenComponent<SoftwareDownload>(97);
                        builder.AddAttribute(98, "MySoftwareAndServicesModel", model);
                        builder.CloseComponent();
                    }
                    builder.OpenComponent<SoftwareHelpCard>(99);
                    builder.AddAttribute(100, "Model", model);
                    builder.CloseComponent();
                    builder.CloseElement();

                    // On desktop SoftwareComponents sits outside the download wrapper, under the
                    // same SaaS and web rule.
                    if (!model.IsSaas && !model.IsWeb)
                    {
                        builder.OpenComponent<SoftwareComponents>(101);
                        builder.AddAttribute(102, "MySoftwareAndServicesModel", model);
                        builder.CloseComponent();
                    }

                    // Rendered for every product type, matching the mobile components section.
                    builder.OpenComponent<SoftwareAddons>(103);
                    builder.AddAttribute(104, "SoftwaresAndServicesModel", model);
                    builder.CloseComponent();
                }

                // Closes the software-detail div opened in the loaded branch.
                builder.CloseElement();
            }

            // Closes the outer page-loading-area div, which exists in both the loading and loaded
            // states.
            builder.CloseElement();
        }
    }
}
