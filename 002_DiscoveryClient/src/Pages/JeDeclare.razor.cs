/*
 * Blazor page that loads the signed-in user's JeDeclare account and renders it once it arrives. On
 * initialization it checks a delivery rule against configuration and authentication state, then
 * checks service access, redirecting to the not-found or unauthorized page when either fails. It
 * then sets up the breadcrumb and fetches the account. Reload fetches the account again,
 * re-renders and scrolls to the top.
 */
using Discovery.Client.Components.Inputs.Validations;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using Discovery.Client.Components.JeDeclare;
using Discovery.BusinessLogic.Models;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Discovery.Client.Shared;
using Microsoft.AspNetCore.Components.Authorization;


namespace Discovery.Client.Pages;

[Authorize("JeDeclarePolicy")]
[Route("/logiciels-services/mes-logiciels/privivan-teledeclaration-je-declare")]
public partial class JeDeclare : IWithBreadcrumbPage
{
    [Inject] private IJSRuntime JSRuntime { get; set; } = default!;
    [Inject] private IConfiguration Configuration { get; set; } = default!;
    [Inject] private IJeDeclareService JeDeclareService { get; set; } = default!;
    [Inject] public INavigationService NavigationService { get; set; } = default!;

    [CascadingParameter] private Task<AuthenticationState> AuthenticationStateTask { get; set; } = default!;

    private AuthenticationState? _authenticationState;
    private JeDeclareAccountModel? _account;
    private ErrorScrollerHandle _errorScrollerHandle = default!;

    /// <summary>
    /// A null account means the fetch has not completed yet, so the loading state needs no separate
    /// flag.
    /// </summary>
    private bool IsLoading => _account == null;
    /// <summary>
    /// Reads Id without a null check, so it is only valid once IsLoading is false; an Id of 0
    /// counts as no account.
    /// </summary>
    private bool HasAccount => _account.Id != 0;     
    /// <summary>
    /// Yields "loaded" once the account is set, for example to drive a CSS transition.
    /// </summary>
    private string LoadedClass => IsLoading ? string.Empty : "loaded";
    protected override void OnInitialized()
    {
        // Created synchronously because it only wraps the JS runtime and must exist before first
        // render.
        _errorScrollerHandle = new ErrorScrollerHandle(JSRuntime);
    }
    protected override async Task OnInitializedAsync()
    {
        // The delivery check below needs the resolved user, so this await must come first.
        _authenticationState = await AuthenticationStateTask;
       
        if (!DeliveryHelper.CanDisplayCode(
            BatchSets.JeDeclare, Configuration,_authenticationState))
        {        
           NavigationManager.NavigateTo(PageUrls.NotFound);           
        }   
        if (!await JeDeclareService.HasServiceAsync())
        {
            NavigationManager.NavigateTo(PageUrls.Unauthorized);                   
        }
     

        await ((IWithBreadcrumbPage)this).SetupBreadcrumb();

        _account = await JeDeclareService.GetAccountAsync();
    }

    public async Task Reload()
    {
        _account = await JeDeclareService.GetAccountAsync();
        StateHasChanged();
        (JSRuntime as IJSInProcessRuntime)?.InvokeVoid("scrollToTop");
    }

    public Task<string> Url => Task.FromResult(PageUrls.JeDeclare);
    public Task<string> Title => Task.FromResult(Loc["BreadcrumbTitle"].ToString());

    /// <summary>
    /// Home is the only accepted parent for this page's breadcrumb trail.
    /// </summary>
    public IEnumerable<string> AllowedAncestorUrls
    {
        get
        {
            yield return PageUrls.Home;
        }
    }
}
