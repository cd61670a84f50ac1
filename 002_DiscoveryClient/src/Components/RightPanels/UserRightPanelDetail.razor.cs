/*
 * Backs a user detail panel bound to a current-user view model, giving it a bills link and a
 * sign-out action. Sign-out uses a flag guarded by a lock so that overlapping triggers start only
 * one logout. The view re-renders on media query changes and disposes its view model when it is
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Services;
using Discovery.ViewModels.ViewModel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Discovery.Client.Components.Navigation;
using System.Linq;

namespace Discovery.Client.Components.RightPanels
{
    public partial class UserRightPanelDetail : ViewBase<ICurrentUserViewModel, object>
    {
        private readonly object _syncRoot = new();
        private bool _isSigningOut = false;

        [Inject]
        private IStringLocalizer<UserRightPanelDetail> Loc { get; set; }
        [Inject]
        private INavigationService NavigationService { get; set; }
        [Inject] 
        private SignOutSessionStateManager SignOutManager { get; set; }
        [Inject]
        private IHeaderNavigationLinkService HeaderNavigationLinkService { get; set; }

        private string BillInformationHRef
        {
            get
            {
                var links = HeaderNavigationLinkService.GetNavigationLinks("Bills");

                // Uses the first link's Href when the lookup returns any links; otherwise it falls
                // back to the fixed bills page URL.
                if (links.Result.FirstOrDefault() != null)
                {
                    return links.Result.FirstOrDefault().Href;
                }

                return PageUrls.Bills;
            }
        }

        private async Task SignOut()
        {
            // The unlocked check returns early cheaply, and the second check inside the lock lets
            // only one caller set the flag.
            if (_isSigningOut) return;

            lock (_syncRoot)
            {
                if (_isSigningOut) return;
                _isSigningOut = true;
            }

            // The sign-out state is set through a callback passed along with the logout route.
            await NavigationService.NavigateTo("authentication/logout", beforeNavigates: new List<Func<Task>> { async () => await SignOutManager.SetSignOutState() });

            // Clearing the flag after navigation lets a later sign-out run.
            _isSigningOut = false;
        }

        protected override void OnMediaQueriesChanged(MediaQueries mediaQueries)
        {
            StateHasChanged();
        }

        protected override void DisposeManagedResources()
        {
            // The view owns its view model, so disposing the view also disposes the view model.
            ViewModel.Dispose();
        }

    }
}
