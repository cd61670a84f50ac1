/*
 * On initialization, waits for the authentication state, sets online software access when any of
 * three named policies passes, then restores menu collapse flags from a cache keyed by the user's
 * PcfCode. Each cached entry is matched by name to a private instance field through reflection.
 * The handle class wraps a mobile menu, holds close callbacks and forwards closing to that menu.
 */
using Discovery.BusinessLogic.Services.Menu;
using Fluxor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Discovery.ViewModels.ViewModel;
using ZalnoMex.Blazor.MVVM;
using System.Reflection;
using Microsoft.Extensions.Options;
using Discovery.Client.Services;

namespace Discovery.Client.Shared;

public partial class NavMenu : ViewBase<ICurrentUserViewModel, object>, IDisposable
{
    private bool _hoverMenuCollapsed = true;

    private readonly object _syncRoot = new();

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        _authenticationState = await AuthenticationStateTask;

        // The || short-circuits, so later policies are checked only while earlier ones fail.
        _hasOnlineSoftwareAccess = await ApplyPolicy("CheckTiersCanAccessSaasConsole")
                                 || await ApplyPolicy("HorizonPolicy")
                                 || await ApplyPolicy("HubbixPolicy");

        if (Cache.TryGetValue(UserService.PcfCode, out List<MenuItemState> menuState))
        {
            foreach (var model in menuState)
            {
                // MenuName must equal a private field name exactly; unmatched names are skipped,
                // and a field that cannot hold a bool makes SetValue throw.
                var fieldInfo = GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                                                .FirstOrDefault(f => f.Name == model.MenuName);
                fieldInfo?.SetValue(this, model.IsCollapsed);
            }
        }
    }
}

public class NavMenuMobileHandle
{
    private readonly NavMenuMobile _menu;

    public NavMenuMobileHandle(NavMenuMobile menu)
    {
        _menu = menu;
    }

    public Func<Task> OnCloseHandler { get; set; }
    public Func<bool> OnCloseWithPopupHandler { get; set; }
    public Func<Task> OnCloseWithPopupAcceptedHandler { get; set; }

    /// <summary>
    /// Closing is delegated entirely to the wrapped menu.
    /// </summary>
    public async Task CloseMenu()
    {
        await _menu.CloseMenu();
    }
}
