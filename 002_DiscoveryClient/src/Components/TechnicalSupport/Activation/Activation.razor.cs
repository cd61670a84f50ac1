/*
 * Drives the technical support activation page. OnInitialized subscribes to media query changes,
 * fills the ViewBag with layout values chosen by whether the screen is desktop, and copies the
 * user's PcfCode into a shared model. OnInitializedAsync then sets up the breadcrumb through
 * IWithBreadcrumbPage, which uses the Url, Title and AllowedAncestorUrls members. Dispose removes
 * the handler added in OnInitialized.
 */
using System.Collections.Generic;
using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Privivan.Blazor.Components.CallToAction;
using Privivan.WebApi.Si.Dto;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web.Extensions.Head;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;
using System.Threading.Tasks;

namespace Discovery.Client.Components.TechnicalSupport.Activation;

public partial class Activation: ComponentBase, IWithBreadcrumbPage, IDisposable
{
    [Inject] private IStringLocalizer<Activation> Loc { get; set; } = null!;
    [Inject] private IConfiguration Configuration { get; set; } = null!;
    [Inject] private IMediaQueriesService MediaQueriesService { get; set; } = null!;
    [Inject] private IUserService UserService { get; set; } = null!;
    [Inject] public INavigationService NavigationService { get; set; } = null!;

    private MediaQueries MediaQueries { get; set; } = null!;

    /// <summary>
    /// Static, so one instance is shared by every Activation component, and each initialization
    /// overwrites its RvdPcfCode with the current user's value.
    /// </summary>
    private static readonly SoftwaresAndServicesModel Model = new()
    {
        IsSilver = false,
        IsMac = false,
        IsCustomerManagement = true
    };

    /// <summary>
    /// Each access reads configuration again, so a missing key yields null.
    /// </summary>
    private string HelpCenterLocalUrl => Configuration["WithRetailerActivationHelpCenterUrl"];
    private string HelpCenterMacUrl => Configuration["MacActivationHelpCenterUrl"];
    private string HelpCenterMac2024Url => Configuration["Mac2024ActivationHelpCenterUrl"];





    protected override void OnInitialized()
    {
        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
        MediaQueries = MediaQueriesService.GetMediaQueries();

        // The layout branch is chosen only once, at initialization; later media query changes
        // update MediaQueries and rerender but do not rerun it.
        if (MediaQueries.IsDesktop)
        {
            ViewBag.Clear();
            ViewBag.Set("TitleClass", "title-dark");
            ViewBag.Set("ContentAdditionalClass", "without-bg");
            ViewBag.Set("Title", Loc["Title"].ToString());
            ViewBag.Refresh();
        }
        else
        {
            ViewBag.Clear();
            ViewBag.Set("ContentAdditionalClass", "home");
            ViewBag.Refresh();
        }

        Model.RvdPcfCode = UserService.PcfCode;
    }

    protected override async Task OnInitializedAsync()
    {
        await (this as IWithBreadcrumbPage).SetupBreadcrumb();
    }

    void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
    {
        MediaQueries = mediaQueries;
        StateHasChanged();
    }

    /// <summary>
    /// Unsubscribing keeps the service from holding this component and calling StateHasChanged on
    /// it after disposal.
    /// </summary>
    public void Dispose()
    {
        MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
    }

    public Task<string> Url => Task.FromResult(PageUrls.TechnicalSupportActivation);
    public Task<string> Title => Task.FromResult(Loc["Title"].ToString());
    /// <summary>
    /// Yields only Home, the single ancestor this page accepts in its breadcrumb.
    /// </summary>
    public IEnumerable<string> AllowedAncestorUrls
    {
        get
        {
            yield return PageUrls.Home;
        }
    }
}
