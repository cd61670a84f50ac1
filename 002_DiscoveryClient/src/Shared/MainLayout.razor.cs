/*
 * Lays out the page frame and connects it to shared services. At initialization it loads CMS
 * styles through JS interop, subscribes to error and media-query events, and registers with
 * ViewBag so title changes cause a re-render. After rendering, it starts the tag manager on the
 * first render and loads the cookie consent script once tiers are loaded. Error events become
 * modal dialogs, and Dispose removes the subscriptions made in OnInitialized.
 */
using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.RightPanels;
using Discovery.Client.Extensions;
using Discovery.Client.Helpers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Shared
{
    public partial class MainLayout : LayoutComponentBase, IDisposable
    {
        [Inject]
        IErrorsService ErrorsService { get; set; }

        [Inject]
        IUserService UserService { get; set; }

        [Inject]
        IModalService ModalService { get; set; }

        [Inject]
        IMediaQueriesService MediaQueriesService { get; set; }


        [Inject]
        IStringLocalizer<NavMenu> NavMenuLoc { get; set; }

        [Inject]
        IStringLocalizer<NavMenu> MobileMenuLoc { get; set; }

        [Inject]
        IJSRuntime JSRuntime { get; set; }

        [Inject]
        IOptions<GtmSettings> GtmSettingsOptions { get; set; }

        [Inject]
        IConfiguration Configuration { get; set; }

        GtmSettings _gtmSettings => GtmSettingsOptions.Value;

        private bool IsTiersLoaded => UserService.IsTiersLoaded;

        bool _cookieLoaded;


        public MediaQueries MediaQueries { get; set; }

        public bool IsMobile => MediaQueries.IsMobile;

        NavMenuMobile _mainNavMenuMobile;

        NavMenuMobile _userNavMenuMobile;

        string _collapsedMenuClass;

        /// <summary>
        /// A plain string stored in ViewBag is wrapped as MarkupString and rendered as raw HTML.
        /// Any other value is read as a MarkupString directly. SubTitle follows the same rule.
        /// </summary>
        MarkupString Title => ViewBag.Is<string>(nameof(Title)) ? new MarkupString(ViewBag.Get<string>(nameof(Title))) : ViewBag.Get<MarkupString>(nameof(Title));

        MarkupString SubTitle => ViewBag.Is<string>(nameof(SubTitle)) ? new MarkupString(ViewBag.Get<string>(nameof(SubTitle))) : ViewBag.Get<MarkupString>(nameof(SubTitle));

        private string CollapsedMenuClass
        {
            get => _collapsedMenuClass;
            set
            {
                // Returning early when the value is unchanged avoids an extra render.
                if (_collapsedMenuClass == value)
                {
                    return;
                }

                _collapsedMenuClass = value;
                StateHasChanged();
            }
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // The cast works only where the JS runtime runs in process, as in Blazor WebAssembly.
            // Elsewhere it throws InvalidCastException.
            IJSInProcessRuntime jsInProcessRuntime = (IJSInProcessRuntime)JSRuntime;
            jsInProcessRuntime.InvokeVoid("LoadCssCms", Configuration["prosimeCmsHost"]);

            ErrorsService.ErrorHappened += ErrorsService_ErrorHappened;

            MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
            MediaQueries = MediaQueriesService.GetMediaQueries();

            // Registering StateHasChanged here is balanced by Unregister in Dispose.
            ViewBag.Register(StateHasChanged);

            TokenHelper.Setup(Configuration);
        }

        bool _hideKrToolbar;

        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);

            IJSInProcessRuntime runtime = (IJSInProcessRuntime)JSRuntime;
            if (firstRender)
            {
                // Runs only on the first render, so the tag manager starts once per layout
                // instance.
                runtime.InvokeVoid("launchGTM", _gtmSettings.Environment, _gtmSettings.Auth, _gtmSettings.Code);
            }

            // Tiers may load after the first render. OnTierLoaded calls StateHasChanged, which
            // runs this check again. For example, render 1 has no tiers and skips the script; a
            // later render sees tiers, loads the script and sets the flag, so every following
            // render skips it.
            if (IsTiersLoaded && !_cookieLoaded)
            {
                _cookieLoaded = true;
                // Configuration keys are case-insensitive, so "Cookielaw" and "CookieLaw" read the
                // same section.
                runtime.InvokeVoid("loadScript", Configuration["Cookielaw:Url"], Configuration["CookieLaw:Key"]);
            }
        }


        private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
        {
            MediaQueries = mediaQueries;
            StateHasChanged();
        }

        private void TopNav_OpenMainMenuRequested()
        {
            _mainNavMenuMobile.IsCollapsed = false;
        }

        private void TopNav_OpenUserMenuRequested()
        {
            _userNavMenuMobile.IsCollapsed = false;
        }

        private async Task ErrorsService_ErrorHappened(IErrorReturn error)
        {
            // The default title is kept unless the error is an ErrorReturn with a non-empty
            // ErrorTitle.
            string errorTitle = "Avertissement";

            if (error is ErrorReturn myError && !string.IsNullOrEmpty(myError.ErrorTitle))
            {
                errorTitle = myError.ErrorTitle;
            }

            await ModalService.ShowErrorModal(errorTitle, error.ErrorMessage);
        }

        private void OnTierLoaded()
        {
            StateHasChanged();
        }

        private bool ShowSogeCommerceDebug()
        {
            // The debug toolbar shows only when configuration enables debug and the user has not
            // closed it in this layout instance.
            return SogeCommerceHelper.IsDebug(Configuration) && !_hideKrToolbar;
        }

        private void CloseKrToolbar(MouseEventArgs a)
        {
            _hideKrToolbar = true;
            IJSInProcessRuntime runtime = (IJSInProcessRuntime)JSRuntime;
            runtime.InvokeVoid("hideKrToolbar");
        }


        public void Dispose()
        {
            // Removing these handlers stops longer-lived services from holding this layout and
            // re-rendering it after disposal.
            ErrorsService.ErrorHappened -= ErrorsService_ErrorHappened;
            MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
            ViewBag.Unregister(StateHasChanged);
        }
    }
}
