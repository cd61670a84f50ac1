/*
 * Shows a customer's software and services, with a layout chosen by the current media queries. On
 * desktop the list is fetched during initialization, unless the detail-page cache has no PcfCode,
 * in which case the user is sent back to customer management. Other layouts render a collapsed
 * panel that fetches the list the first time it is toggled. A null _models means "loading" and
 * makes both layouts show a loader, which OnActivation reuses to refresh the list. The component
 * subscribes to media-query changes on initialization and unsubscribes in Dispose.
 */
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.LicensesServices;
using Discovery.Client.Shared;

using Privivan.Authentification.Dtos;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.CustomerManagement.DetailSoftwaresTab;

public class Softwares : ComponentBase, IDisposable
{
    private List<SoftwaresAndServicesModel> _models;

    [Inject]
    private IMediaQueriesService MediaQueriesService { get; set; }

    [Inject]
    private IStringLocalizer<Softwares> Loc { get; set; }

    [Inject]
    private ISoftwaresAndServicesService SoftwaresAndServicesService { get; set; }

    [Inject]
    public INavigationService NavigationService { get; set; }

    [Inject]
    private ICustomerManagementDetailPageCache CustomerManagementDetailPageCache { get; set; }

    [Inject]
    private IUserService UserService { get; set; }

    [Parameter]
    public bool IsWithoutLicence { get; set; }

    [Parameter]
    public string CustomerPcfCode { get; set; }

    [Parameter]
    public string CustomerCompanyName { get; set; }

    public MediaQueries MediaQueries { get; private set; }

    /// <summary>
    /// Null is the only loading signal, so any code that clears _models puts the loader back on
    /// screen.
    /// </summary>
    private bool IsLoading => _models == null;

    /// <summary>
    /// Appended to the page-loading-area class, so the desktop wrapper gets "loaded" once data is
    /// present.
    /// </summary>
    private string LoadedClass => !this.IsLoading ? "loaded" : string.Empty;

    private IEnumerable<SoftwaresAndServicesModel> ModelsToShow => _models;

    /// <summary>
    /// Runs before OnInitializedAsync, so MediaQueries is already set when the async step checks
    /// IsDesktop.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();
        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
        MediaQueries = MediaQueriesService.GetMediaQueries();
    }

    /// <summary>
    /// Only stores the new value; the next render uses it to pick the desktop or collapsible
    /// layout.
    /// </summary>
    private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries) => MediaQueries = mediaQueries;

    /// <summary>
    /// Removes the handler so the service no longer holds a reference to this component.
    /// </summary>
    public void Dispose()
    {
        MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Non-desktop layouts leave _models null here and load lazily through LoadMobileItems.
        if (!MediaQueries.IsDesktop)
            return;
        // The guard reads the cache, but the fetch below uses the CustomerPcfCode parameter. On
        // navigation _models stays null, so the loader remains until the page changes.
        if (string.IsNullOrEmpty(CustomerManagementDetailPageCache.PcfCode))
            await NavigationService.NavigateTo(PageUrls.CustomerManagement, null, null, true);
        else
        {
            // Materialized into a list so each render can enumerate it again without a new fetch.
            _models = (await SoftwaresAndServicesService.GetAsync(CustomerPcfCode)).ToList();
            StateHasChanged();
        }
    }

    /// <summary>
    /// Runs on every toggle of the collapsible but fetches only while _models is still null, so
    /// only the first opening hits the service.
    /// </summary>
    private async Task LoadMobileItems(Collapsible collapsible)
    {
        if (_models != null)
            return;
        _models = (await SoftwaresAndServicesService.GetAsync(CustomerPcfCode)).ToList();
    }

    /// <summary>
    /// Download info appears only for a model that is not SaaS and has services, and only when the
    /// user's TierType passes IsRevendeur or IsExpert.
    /// </summary>
    private bool IsDownloadInfoIncluded(SoftwaresAndServicesModel model) => !model.IsSaas && !SoftwaresAndServicesHelper.NoServices(model) && (UserService.TierType.IsRevendeur() || UserService.TierType.IsExpert());

    /// <summary>
    /// Clearing the list and rendering first shows the loader during the refetch. Because the
    /// callback is bound to this component, it re-renders again with the new list when the task
    /// completes.
    /// </summary>
    private async Task OnActivation(int licence)
    {
        _models = null;
        StateHasChanged();
        _models = (await SoftwaresAndServicesService.GetAsync(CustomerPcfCode)).ToList();
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Only desktop, which loads at initialization, takes this branch; mobile and tablet-sized
        // layouts get the collapsible, which loads on its toggle.
        if (MediaQueries.IsDesktop)
        {
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.Extensions.Head.Title>(0);
            __builder.AddAttribute(1, "Value", (string)Loc["TitlePage"]);
            __builder.CloseComponent();
            __builder.AddMarkupContent(2, "\n    ");
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "page-loading-area " + LoadedClass);
            __builder.AddAttribute(5, "b-ibcz9q1nzu");
            if (IsLoading)
            {
                __builder.OpenComponent<Loader>(6);
                __builder.CloseComponent();
            }
            else
            {
                __builder.OpenElement(7, "div");
                __builder.AddAttribute(8, "class", "sub-content");
                __builder.AddAttribute(9, "b-ibcz9q1nzu");
                __builder.OpenElement(10, "div");
                __builder.AddAttribute(11, "class", "software-and-service-page");
                __builder.AddAttribute(12, "b-ibcz9q1nzu");
                // A customer without a licence gets a single localized notice instead of the list.
                if (IsWithoutLicence)
                {
                    __builder.OpenElement(13, "div");
                    __builder.AddAttribute(14, "class", "is-without-licence");
                    __builder.AddAttribute(15, "b-ibcz9q1nzu");
                    __builder.OpenElement(16, "div");
                    __builder.AddAttribute(17, "b-ibcz9q1nzu");
                    __builder.AddContent(18, (string)Loc["IsWithoutLicence"]);
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                else
                {
                    foreach (SoftwaresAndServicesModel model in ModelsToShow)
                    {
                        __builder.OpenComponent<SoftwareAndServices>(19);
                        __builder.AddAttribute(20, "Model", (object)model);
                        __builder.AddAttribute(21, "IsCustomerManagement", true);
                        __builder.AddAttribute(22, "IsDownloadInfoIncluded", IsDownloadInfoIncluded(model));
                        // Activation and download info are wired only in the desktop list; the
                        // mobile items pass neither.
                        __builder.AddAttribute<int>(23, "OnActivation", EventCallback.Factory.Create<int>(this, OnActivation));
                        // Keys child components by licence so they keep their identity across
                        // reloads. License values must therefore be unique within the list,
                        // because Blazor rejects duplicate keys among siblings.
                        __builder.SetKey(model.License);
                        __builder.CloseComponent();
                    }
                }
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            return;
        }

        __builder.OpenElement(24, "div");
        __builder.AddAttribute(25, "class", "mobile-ctn");
        __builder.AddAttribute(26, "b-ibcz9q1nzu");
        __builder.OpenComponent<Collapsible>(27);
        // Starts collapsed, so nothing is fetched until the user opens the panel and OnToggle
        // fires.
        __builder.AddAttribute(28, "Collapsed", true);
        __builder.AddAttribute(29, "MobileOverlay", false);
        __builder.AddAttribute<Collapsible>(30, "OnToggle", EventCallback.Factory.Create<Collapsible>(this, LoadMobileItems));
        __builder.AddAttribute(31, "HeaderTemplate", (RenderFragment)(headerBuilder => headerBuilder.AddContent(32, CustomerCompanyName)));
        __builder.AddAttribute(33, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenElement(34, "div");
            contentBuilder.AddAttribute(35, "class", "mobile-bg");
            contentBuilder.AddAttribute(36, "b-ibcz9q1nzu");
            // Stays true until the first toggle's fetch completes, so opening the panel first
            // shows the loader.
            if (IsLoading)
            {
                contentBuilder.OpenElement(37, "div");
                contentBuilder.AddAttribute(38, "class", "loader-wrapper");
                contentBuilder.AddAttribute(39, "b-ibcz9q1nzu");
                contentBuilder.OpenComponent<Loader>(40);
                contentBuilder.CloseComponent();
                contentBuilder.CloseElement();
            }
            else
            {
                foreach (SoftwaresAndServicesModel model in ModelsToShow)
                {
                    contentBuilder.OpenComponent<SoftwareAndServices>(41);
                    contentBuilder.AddAttribute(42, "Model", (object)model);
                    contentBuilder.AddAttribute(43, "IsCustomerManagement", true);
                    contentBuilder.SetKey(model.License);
                    contentBuilder.CloseComponent();
                }
            }
            contentBuilder.CloseElement();
        }));
        __builder.CloseComponent();
        __builder.CloseElement();
    }
}
