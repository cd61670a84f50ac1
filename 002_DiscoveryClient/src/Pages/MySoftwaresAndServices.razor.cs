/*
 * Shows the signed-in user's purchased software and services as a list, newest purchase first,
 * with a drop-down that narrows the list to one article code. On first load the page fills the
 * page header values, sets up its breadcrumb and fetches all models from the service. It then
 * builds the drop-down entries from the models and copies them into the shared cache. An
 * activation raised by a list item sends the page back into its loading state and repeats the
 * fetch, the drop-down rebuild and the cache refresh. Media query changes arrive through an event
 * that is subscribed on init and removed in Dispose.
 */
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using ZalnoMex.Blazor.MVVM;
using System.ComponentModel;
using Privivan.Blazor.Components.CallToAction;
using Discovery.BusinessLogic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web.Extensions.Head;
using Discovery.Client.Components.LicensesServices;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Shared;
using Discovery.Client.Helpers;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Discovery.Dto;

namespace Discovery.Client.Pages;

[Authorize]
[Route("/logiciels-services/mes-logiciels")]
public partial class MySoftwaresAndServices : ComponentBase, IWithBreadcrumbPage, IDisposable
{
    [Inject] private IStringLocalizer<MySoftwaresAndServices> Loc { get; set; } = default!;
    [Inject] private IMediaQueriesService MediaQueriesService { get; set; } = default!;
    [Inject] private ISoftwaresAndServicesService SoftwaresAndServicesService { get; set; } = default!;
    [Inject] private ISoftwareAndServiceCache Cache { get; set; } = default!;
    [Inject] private IUserService UserService { get; set; } = default!;
    [Inject] private IConfiguration Configuration { get; set; } = default!;
    [Inject] public INavigationService NavigationService { get; set; } = default!;

    /// <summary>
    /// Labels longer than this are cut to 32 characters plus "...", so a 40-character label becomes
    /// 35 characters and a 35-character label is left as it is.
    /// </summary>
    private const int SelectListLabelMaxLength = 35;

    private MediaQueries MediaQueries = default!;
    /// <summary>
    /// Null means loading. IsLoading, LoadedClass and the loader in the render tree all depend on
    /// this, and OnActivation sets it back to null to show the loader again.
    /// </summary>
    private List<SoftwaresAndServicesModel>? _models;
    /// <summary>
    /// Maps an article code to its possibly shortened label for the drop-down. The empty-string key
    /// is the "all" entry.
    /// </summary>
    private Dictionary<string, string> _softwares = new();
    /// <summary>
    /// An empty value means no filtering. Any other value must equal an ArticleCode exactly.
    /// </summary>
    private string _articleCodeFilter;
    private string OurOfferUrl => Configuration["PrivivanCatalogUrl"];

    private bool IsLoading => _models == null;

    private string LoadedClass => !IsLoading ? "loaded" : string.Empty;

    private string NoModelsToShowMessage => Loc["NoModelsToShowMessage"];
    private IEnumerable<SoftwaresAndServicesModel>? ModelsToShow
    {
        get
        {
            // The filter is applied lazily on each read, so changing _articleCodeFilter is enough
            // to change what the next render shows.
            var models = !string.IsNullOrEmpty(_articleCodeFilter) ? _models?.Where(w => w.ArticleCode == _articleCodeFilter) : _models;

            return models?.OrderByDescending(o => o.BuyDate);
        }
    }

    public MySoftwaresAndServices()
    {
        // Starts unfiltered, which also selects the "all" entry, whose key is the empty string.
        _articleCodeFilter = string.Empty;
    }

    #region Override Methodes
    protected override void OnInitialized()
    {
        base.OnInitialized();
        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
        MediaQueries = MediaQueriesService.GetMediaQueries();

        // Clear removes earlier values first, and Refresh runs only after all Set calls.
        ViewBag.Clear();
        ViewBag.Set("Title", GetTitle());
        ViewBag.Set("TitleClass", "title-dark");
        ViewBag.Set("ContentAdditionalClass", "without-background");
        ViewBag.Refresh();
    }

    protected override async Task OnInitializedAsync()
    {
        // The breadcrumb is set up before the models are fetched.
        await (this as IWithBreadcrumbPage).SetupBreadcrumb();

        // Passes null to the service and materializes the result, so later enumerations of
        // ModelsToShow do not query again.
        _models = (await SoftwaresAndServicesService.GetAsync(null)).ToList();

        // Création du dictionnaire
        _softwares = new[] { new SoftwaresAndServicesModel { ArticleLabel = Loc["AllMySoftwares"], ArticleCode = string.Empty } }
                .Concat(_models.DistinctBy(d => d.ArticleCode).OrderByDescending(o => o.BuyDate))
                .ToDictionary(k => k.ArticleCode, model => model.ArticleLabel.Length > SelectListLabelMaxLength
                    ? model.ArticleLabel.Substring(0, 32) + "..."
                    : model.ArticleLabel
                );

        // Renders the list right away so the loader goes before the cache work that follows.
        StateHasChanged();

        // Cache
        Cache.Clear();
        // Clearing first keeps the cache equal to the freshly loaded list rather than adding to
        // older entries.
        Cache.AddRange(_models!);
    }

    /// <summary>
    /// Stores the new media query state and re-renders, because the event is not raised through a
    /// Blazor event callback.
    /// </summary>
    private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
    {
        MediaQueries = mediaQueries;
        StateHasChanged();
    }

    public void Dispose()
    {
        // Detaches the handler so the service no longer calls into this component after it is
        // removed.
        MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Microsoft.AspNetCore.Components.Web.Extensions.Head.Title>(0);
        builder.AddAttribute(1, "Value", (string)Loc["TitlePage"]);
        builder.CloseComponent();
        builder.AddMarkupContent(2, "\n\n");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "page-loading-area " + LoadedClass);
        builder.AddAttribute(5, "b-itajzh82yo");
        // While _models is null only the loader is drawn, so the code below can rely on
        // ModelsToShow not being null.
        if (IsLoading)
        {
            builder.OpenComponent<Loader>(6);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "software-and-service-page");
            builder.AddAttribute(9, "b-itajzh82yo");
            // The drop-down and the list appear only when the current filter matches at least one
            // model. Otherwise the empty message and the offer link are shown instead.
            if (ModelsToShow!.Count() > 0)
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "select-wrapper");
                builder.AddAttribute(12, "b-itajzh82yo");
                builder.OpenComponent<DiscoveryInputSelect>(13);
                builder.AddAttribute(14, "Data", (IReadOnlyDictionary<string, string>)_softwares);
                builder.AddAttribute(15, "placeholder", (string)Loc["AllMySoftwares"]);
                builder.AddAttribute(16, "class", "standard");
                builder.AddAttribute(17, "Value", _articleCodeFilter);
                // Each change in the selection writes the new code into _articleCodeFilter. The
                // callback then re-renders the page, so ModelsToShow filters again.
                builder.AddAttribute(18, "ValueChanged", EventCallback.Factory.Create<string>(this,
                    RuntimeHelpers.CreateInferredEventCallback(this, value => _articleCodeFilter = value, _articleCodeFilter)));
                builder.AddAttribute(19, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => _articleCodeFilter));
                builder.CloseComponent();
                builder.CloseElement();

                foreach (var model in ModelsToShow!)
                {
                    builder.OpenComponent<SoftwareAndServices>(20);
                    builder.AddAttribute(21, "Model", model);
                    // Any activation reported by a child reloads the whole page data through
                    // OnActivation.
                    builder.AddAttribute(22, "OnActivation", EventCallback.Factory.Create<int>(this, OnActivation));
                    // Keying by License lets the diff keep each child component tied to its own
                    // licence when the filter or order changes. License values must therefore be
                    // distinct among the shown models.
                    builder.SetKey(model.License);
                    builder.CloseComponent();
                }
            }
            else
            {
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "message-wrapper");
                builder.AddAttribute(25, "b-itajzh82yo");
                builder.OpenElement(26, "span");
                builder.AddAttribute(27, "b-itajzh82yo");
                // The localized text is inserted as raw markup, so any HTML in the resource is
                // rendered.
                builder.AddContent(28, new MarkupString(NoModelsToShowMessage));
                builder.CloseElement();
                builder.AddMarkupContent(29, "\n                    ");
                builder.OpenComponent<CallToAction>(30);
                builder.AddAttribute(31, "CtaStyle", (CtaStyle?)CtaStyle.Primary);
                builder.AddAttribute(32, "CtaSize", CtaSize.Large);
                builder.AddAttribute(33, "CtaText", (string)Loc["OurOffer"]);
                builder.AddAttribute(34, "href", OurOfferUrl);
                builder.AddAttribute(35, "target", "_blank");
                builder.AddAttribute(36, "id", "Pages_MySoftwaresAndServices_NoModelsToShow");
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
    }
    #endregion

    #region Event Handlers

    /// <summary>
    /// On a software activation
    /// </summary>
    private async Task OnActivation(int license)
    {
        // Clearing the models first and rendering at once shows the loader during the fetch.
        // Because this runs through an EventCallback, the page renders again when the task
        // completes.
        _models = null;
        StateHasChanged();
        _models = (await SoftwaresAndServicesService.GetAsync(null)).ToList();

        // Rebuilt in the same way as on init, so new article codes appear in the drop-down. The
        // current filter value is kept.
        _softwares = new[] { new SoftwaresAndServicesModel { ArticleLabel = Loc["AllMySoftwares"], ArticleCode = string.Empty } }
                .Concat(_models.DistinctBy(d => d.ArticleCode).OrderByDescending(o => o.BuyDate))
                .ToDictionary(k => k.ArticleCode, model => model.ArticleLabel.Length > SelectListLabelMaxLength
                    ? model.ArticleLabel.Substring(0, 32) + "..."
                    : model.ArticleLabel
                );

        Cache.Clear();
        Cache.AddRange(_models!);
    }
    #endregion

    #region IWithBreadcrumbPage
    public Task<string> Url => Task.FromResult(PageUrls.MySoftwaresAndServices);
    public Task<string> Title => Task.FromResult(GetTitle());
    /// <summary>
    /// The home page is the only ancestor allowed in the breadcrumb.
    /// </summary>
    public IEnumerable<string> AllowedAncestorUrls => new[] { PageUrls.Home };
    #endregion

    #region Private Methodes
    /// <summary>
    /// Get the title according to the user session
    /// </summary>
    private string GetTitle()
    {
        // Both the header title and the breadcrumb title come from here, so retailer and expert
        // users see the TitleExpert text in both places.
        return MySoftwareAndServiceHelper.IsRetailerOrExpert(UserService) ? Loc["TitleExpert"].Value : Loc["Title"].Value;
    }
    #endregion
}
