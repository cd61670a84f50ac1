/*
 * Renders the top bar's online software entry, whose look depends on whether the signed-in user
 * passes any of three authorization policies. OnInitializedAsync checks each policy in turn
 * through ApplyPolicy and stops at the first success. Until those checks finish, _softwareAccess
 * is false and the widget renders its inactive form with a tooltip. With access it renders a white
 * apps icon and, outside mobile layouts, the OnlineSoftwareMenu. Media query state is read at
 * initialization and kept current through the service's change event, and Dispose unsubscribes
 * from that event.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using Discovery.BusinessLogic.Helper;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Discovery.BusinessLogic.Services;
using System.Security.Claims;
using Discovery.Client.Components.RightPanels;
using Discovery.Client.Components.Tooltip;

namespace Discovery.Client.Components;

public class OnlineSoftwareWidget : ComponentBase, IDisposable
{
    [Inject]
    private IMediaQueriesService MediaQueriesService { get; set; }

    private MediaQueries MediaQueries { get; set; }

    /// <summary>
    /// Supplied by a cascading authentication state provider higher in the tree; ApplyPolicy awaits
    /// it, so the component needs such a provider above it.
    /// </summary>
    [CascadingParameter]
    private Task<AuthenticationState> authenticationStateTask { get; set; }


    [Inject] private IStringLocalizer<TopNav> Loc { get; set; }

    [Inject] private IConfiguration Configuration { get; set; }

    [Inject] private IAuthorizationService AuthorizationService { get; set; }

    [Inject] private IUserService UserService { get; set; }

    private bool? _inactive;

    /// <summary>
    /// Stays false until a policy succeeds. The first render can happen before the checks finish,
    /// and it then shows the no-access form until they do.
    /// </summary>
    private bool _softwareAccess = false;
    private bool _softwareAdminAccess = false;

    public string SoftwareAdminAccessClass => _softwareAdminAccess ? string.Empty : "hidden";
    public string SoftwareAccessClass => _softwareAccess ? string.Empty : "inactive";

    private bool DisableSaasAccess { get; set; }

    private bool DisableHorizonAccess { get; set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        MediaQueries = MediaQueriesService.GetMediaQueries();
        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
    }

    /// <summary>
    /// Stores the new state without requesting a render, so the layout switch takes effect on the
    /// next render.
    /// </summary>
    private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
    {
        MediaQueries = mediaQueries;
    }

    public void Dispose()
    {
        MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Policies are tried in order, and a later one is checked only if every earlier one
        // failed. For example, a user who fails the first policy but passes "HorizonPolicy" never
        // has "HubbixPolicy" evaluated.
        _softwareAccess = await ApplyPolicy("CheckTiersCanAccessSaasConsole");
        if (!_softwareAccess)
            _softwareAccess = await ApplyPolicy("HorizonPolicy");
        if (!_softwareAccess)
            _softwareAccess = await ApplyPolicy("HubbixPolicy");
    }

    private async Task<bool> ApplyPolicy(string policyName)
    {
        // Reads the current user from the cascaded state on every call; only the policy result
        // decides the returned flag.
        ClaimsPrincipal user = (await authenticationStateTask).User;

        var result = await this.AuthorizationService.AuthorizeAsync(user, policyName);

        if (result.Succeeded)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // SoftwareAccessClass adds "inactive" exactly when the no-access branch below is rendered.
        builder.AddAttribute(1, "class", "software-widget-icon " + SoftwareAccessClass);

        if (!_softwareAccess)
        {
            builder.OpenComponent<DiscoveryIconTooltip>(3);
            builder.AddAttribute(4, "CssClassDivIcon", "input-text-icon-blue-in");
            builder.AddAttribute(5, "CssClassTooltipPosition", "bottom");
            builder.AddAttribute(6, "CssClassContent", "align-center");
            builder.AddAttribute(7, "TooltipContent", (string)Loc["OnlineSoftwareTooltipText"]);
            builder.AddAttribute(8, "Icon", (RenderFragment)(iconBuilder =>
                iconBuilder.AddContent(9, IconsManager.GetSvg(Icons.Apps))));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "software-widget-header");
            builder.OpenComponent<IconComponent>(13);
            builder.AddAttribute(14, "Icon", Icons.Apps);
            builder.AddAttribute(15, "IconStyle", IconStyle.White);
            builder.AddAttribute(16, "Size", IconSize.Large);
            builder.AddAttribute(17, "DisabledAtiveStyle", true);
            builder.CloseComponent();
            builder.CloseElement();

            // The menu is rendered only outside mobile layouts, using the MediaQueries value
            // current at this render.
            if (!MediaQueries.IsMobile)
            {
                builder.OpenComponent<OnlineSoftwareMenu>(18);
                builder.CloseComponent();
            }
        }

        builder.CloseElement();
    }
}
