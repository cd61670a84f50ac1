/*
 * Renders the current user's widget: a round user icon, the name and company next to it on larger
 * screens, and a UserRightPanelDetail panel. The panel appears only when the view model reports an
 * authenticated user and the viewport is not mobile. Layout depends on MediaQueries, so
 * OnMediaQueriesChanged re-renders whenever the breakpoint changes. A click anywhere in the widget
 * raises OnClick for the parent.
 */
using Blazored.LocalStorage;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.RightPanels;
using Discovery.Client.Components.Tutorials;
using Discovery.Client.Components.Users;
using Discovery.ViewModels.ViewModel;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Fluxor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System.Web;

namespace Discovery.Client.Components
{
    public class CurrentUser : ZalnoMex.Blazor.MVVM.ViewBase<ViewModels.ViewModel.ICurrentUserViewModel, object>
    {
        private bool? _isPersonnalInformationBatch;


        [Inject]
        IConfiguration Configuration { get; set; }

        /// <summary>
        /// Icon button style: cta-3 outside the mobile breakpoint, cta-2 on mobile.
        /// </summary>
        public string CtaClass => !MediaQueries.IsMobile ? "cta-3" : "cta-2";


        [Parameter]
        public EventCallback OnClick { get; set; }

        protected override void OnMediaQueriesChanged(ZalnoMex.Blazor.MVVM.MediaQueries mediaQueries)
        {
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "user");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick.InvokeAsync()));
            // The name-only overload renders data-userwidget as an attribute with no value.
            builder.AddAttribute(3, "data-userwidget");
            builder.AddAttribute(4, "data-tutorial", TutorialManager.GetElementDataAttributes(new[] { 21 }));

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "labeled-cta");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", $"btn-round m {CtaClass} material-icons");
            builder.AddContent(9, IconsManager.GetSvg(Icons.USER));
            builder.CloseElement();

            // The name and company block is left out on mobile, where only the icon shows.
            if (!MediaQueries.IsMobile)
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "user-infos center-v");

                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "user-name");
                builder.AddContent(14, ViewModel.FullName);
                builder.CloseElement();

                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "company-name");
                builder.AddContent(18, ViewModel.CompanyName);
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.CloseElement();

            // Both conditions are needed: the panel appears only for an authenticated user on a
            // non-mobile viewport.
            if (ViewModel.IsAuthenticated && !MediaQueries.IsMobile)
            {
                builder.OpenComponent<UserRightPanelDetail>(19);
                // Keying by ContactId makes Blazor drop the old panel and create a new one when
                // the contact changes, instead of reusing the previous instance and its state.
                builder.SetKey(ViewModel.ContactId);
                builder.CloseComponent();
            }

            builder.CloseElement();
        }
    }
}
