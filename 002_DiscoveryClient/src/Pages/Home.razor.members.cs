/*
 * Declares the injected services, cascading and query-string parameters and page state that the
 * rest of Home reads. Blazor fills the [Inject] properties and the parameters before the
 * component's initialization runs.
 */
using Blazored.LocalStorage;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.CmsServices;
using Discovery.Client.Components.Tutorials;
using Discovery.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Pages;

/// <summary>
/// The services, parameters and state that Home.razor.cs reads.
/// </summary>
public partial class Home
{
    /// <summary>
    /// A plain int that stays 0 until the rest of the class assigns it.
    /// </summary>
    private int _headerHeight;

    /// <summary>
    /// The null! initializers only silence nullable warnings. Blazor assigns injected properties
    /// after construction, so they are null in the constructor and usable from initialization
    /// onward.
    /// </summary>
    [Inject] private IStringLocalizer<Home> Loc { get; set; } = null!;
    [Inject] private IStringLocalizer<TutorialText> TutorialLoc { get; set; } = null!;
    [Inject] private IConfiguration Configuration { get; set; } = null!;
    [Inject] public INavigationService NavigationService { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;
    [Inject] private IHeaderNavigationLinkService HeaderNavigationLinkService { get; set; } = null!;
    [Inject] private IMediaQueriesService MediaQueriesService { get; set; } = null!;
    [Inject] private ICmsService CmsService { get; set; } = null!;
    [Inject] private ICustomerManagementService CustomerManagementService { get; set; } = null!;
    [Inject] private IAuthorizationService AuthorizationService { get; set; } = null!;
    [Inject] private IModalService ModalService { get; set; } = null!;
    [Inject] private IUserService UserService { get; set; } = null!;
    [Inject] private IJSRuntime JSRuntime { get; set; } = null!;
    [Inject] private ILocalStorageService LocalStorageService { get; set; } = null!;
    [Inject] private TutorialManager Tutorials { get; set; } = null!;
    [Inject] private TutorialLauncher TutorialLauncher { get; set; } = null!;

    /// <summary>
    /// The task comes from an ancestor that cascades authentication state and must be awaited
    /// before the state is read. Without such an ancestor the property stays null.
    /// </summary>
    [CascadingParameter] private Task<AuthenticationState> authenticationStateTask { get; set; } = null!;

    /// <summary>
    /// Bound only to a cascade with exactly this name, and null when no ancestor supplies one.
    /// </summary>
    [CascadingParameter(Name = "CollapsedMenuClass")] public string? CollapsedMenuClass { get; set; }

    /// <summary>"dl" asks the page to start the download of <see cref="QueryDownloadLink"/>.</summary>
    [SupplyParameterFromQuery(Name = "cmd")] public string? QueryCommand { get; set; }

    /// <summary>
    /// Query-string parameters are null when their key is absent from the address.
    /// </summary>
    [SupplyParameterFromQuery(Name = "hash")] public string? DemoHash { get; set; }

    [SupplyParameterFromQuery(Name = "link")] public string? QueryDownloadLink { get; set; }

    /// <summary>
    /// Neither injected nor a parameter, so it must be assigned before the first render reads it.
    /// </summary>
    private MediaQueries MediaQueries { get; set; } = null!;

    private ArticleCmsModel? HomepageContent { get; set; }

    /// <summary>
    /// Read from configuration on every access. The indexer returns null when the key is missing.
    /// </summary>
    private string YoutubeVideoLink => Configuration["YoutubeVideoLink"];
}
