/*
 * Declares what the UserInformations page needs: injected services, the sign-in state passed down
 * from an ancestor, route parameters, header links and handles to child components. The framework
 * fills the [Inject] properties before the component initializes, so they are usable from the
 * lifecycle methods on. The null! initializers only silence nullable warnings.
 */
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.Client.Services;
using Discovery.Client.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Pages;

public partial class UserInformations
{
    [Inject] private IStringLocalizer<UserInformations> Loc { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;
    [Inject] private IConfiguration Configuration { get; set; } = null!;
    [Inject] private IJSRuntime JSRuntime { get; set; } = null!;
    [Inject] private IUserService UserService { get; set; } = null!;
    [Inject] private IMediaQueriesService MediaQueriesService { get; set; } = null!;
    [Inject] public INavigationService NavigationService { get; set; } = null!;
    [Inject] public IHeaderNavigationLinkService HeaderNavigationLinkService { get; set; } = null!;

    /// <summary>
    /// Awaiting this task gives the current authentication state.
    /// </summary>
    [CascadingParameter] private Task<AuthenticationState> AuthenticationStateTask { get; set; } = null!;

    [Parameter] public string? Page { get; set; }
    [Parameter] public int ContactId { get; set; }

    /// <summary>
    /// Starts as an empty list so the markup can enumerate it before any links are assigned.
    /// </summary>
    public List<HeaderNavigationLink> NavigationLinks { get; set; } = new();

    private MediaQueries MediaQueries { get; set; } = null!;
    /// <summary>
    /// Holds null until it is assigned, despite the null! initializer.
    /// </summary>
    private NavMenuMobile _navMenuMobile = null!;
    private ErrorScrollerHandle _errorScrollerHandlePersonalInfo = null!;
    private ErrorScrollerHandle _errorScrollerHandleUserProfile = null!;
}
