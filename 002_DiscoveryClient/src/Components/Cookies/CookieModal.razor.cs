/*
 * Builds a cookie-consent modal by hand in BuildRenderTree and records the user's statistics
 * choice under "analytics_cookie" as a "True"/"False" string through the injected ICookie store.
 * On the first render it reads any stored choice to preset the statistics toggle, then loads a
 * script through JS interop using the configured url and key. The modal opens when CookieService
 * raises CookieShowEvent; the handler is attached in OnInitialized and detached in Dispose.
 * Refuse, accept, and save-preferences each write the choice before CloseCookieModal hides the
 * modal and notifies the service.
 */
using Discovery.BusinessLogic.Services.CookieService;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Helpers;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Privivan.Blazor.Components.ToggleSwitches;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;

namespace Discovery.Client.Components.Cookies
{
    /// <summary>
    /// Disposable so that the subscription to the cookie service's show event can be removed when
    /// the component leaves the page.
    /// </summary>
    public class CookieModal : ComponentBase, IDisposable
    {
        [Inject] private IConfiguration Configuration { get; set; }

        [Inject] private IStringLocalizer<CookieModal> Loc { get; set; }

        [Inject] private IJSRuntime JSRuntime { get; set; }

        /// <summary>
        /// Store that the choice is read from on first render and written to on every closing
        /// action.
        /// </summary>
        [Inject] private ICookie cookie { get; set; }
        /// <summary>
        /// Raises the event that reopens the modal and is told through CloseModal when it closes.
        /// </summary>
        [Inject] private ICookieService CookieService { get; set; }

        /// <summary>
        /// Appended to the content div's class list, so it adds nothing unless ScrollBottom is set.
        /// </summary>
        public string CssScrollBottom
        {
            get
            {
                if (!ScrollBottom)
                {
                    return string.Empty;
                }

                return "scroll-to-bottom";
            }
        }

        /// <summary>
        /// Feeds the preferences panel's class, which keeps the panel hidden until ShowPreference
        /// reveals it.
        /// </summary>
        public string PreferenceCssClass
        {
            get
            {
                if (!PreferenceVisible)
                {
                    return "hidden";
                }

                return "visible";
            }
        }

        public string CssClass { get; set; }

        /// <summary>
        /// Starts true, so the modal is shown on first render without waiting for a show event.
        /// </summary>
        public bool Visible { get; set; } = true;

        public bool PreferenceVisible { get; set; }

        public bool ScrollBottom { get; set; }
        
        /// <summary>
        /// Bound to the statistics ToggleSwitch and written to the cookie store as its ToString()
        /// form.
        /// </summary>
        public bool StatisticToggled
        {
            get => statisticToggled;
            set
            {
                if (value != statisticToggled)
                {
                    statisticToggled = value;
                }
            }
        }

        /// <summary>
        /// Defaults to true, so statistics stay on unless a stored "False" or a user action turns
        /// them off.
        /// </summary>
        public bool statisticToggled = true;

        /// <summary>
        /// An empty string leaves "modal-bg " without the visible class.
        /// </summary>
        private string VisibleClass
        {
            get
            {
                if (!Visible)
                {
                    return string.Empty;
                }

                return "visible";
            }
        }

        /// <summary>
        /// The middle footer button reads "preferences" while the panel is closed and "save" once
        /// it is open, matching ShowPreference's two branches.
        /// </summary>
        public string ShowOrSavePreferencesButtonText => PreferenceVisible ? Loc["SavePreferencesButtonText"] : Loc["PreferencesButtonText"];

        /// <summary>
        /// Passes the name, the flag and 1 to the JS function createCookie, then writes the same
        /// value to the cookie store.
        /// </summary>
        private async Task SaveCookieAsync()
        {
            await JSRuntime.InvokeAsync<object>("createCookie", "analytics_cookie", StatisticToggled, 1);

            await cookie.SetValue("analytics_cookie", StatisticToggled.ToString());
        }

        /// <summary>
        /// Two-step button: the first click opens the panel, and the second click saves the toggle
        /// and closes the modal.
        /// </summary>
        private async Task ShowPreference()
        {
            if (!PreferenceVisible)
            {
                // The scroll runs only when the JS runtime is in-process; otherwise the
                // null-conditional call skips it.
                PreferenceVisible = true;
                (JSRuntime as IJSInProcessRuntime)?.InvokeVoid("scrollToY", "cookies-content", null, 50);
            }
            else
            {
                // Saves whatever the toggle currently shows, which may be the loaded value or a
                // change the user made in the panel.
                await cookie.SetValue("analytics_cookie", StatisticToggled.ToString());
                CloseCookieModal();
            }
        }

        private async Task OnDeclineClickAsync()
        {
            // Set before writing so the stored value and the toggle agree if the modal is shown
            // again.
            StatisticToggled = false;
            await cookie.SetValue("analytics_cookie", StatisticToggled.ToString());
            CloseCookieModal();
        }

        private async Task OnAcceptClickAsync()
        {
            // Accepting overrides any toggle change the user made in the panel.
            StatisticToggled = true;
            await cookie.SetValue("analytics_cookie", StatisticToggled.ToString());
            CloseCookieModal();
        }

        /// <summary>
        /// The stored choice is read and the script is loaded only once, after the first render.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender)
            {
                // An empty default means "no stored choice", which keeps the current default of
                // true.
                var statisticToggled = await cookie.GetValueAsync("analytics_cookie", "");
                if (!string.IsNullOrWhiteSpace(statisticToggled))
                {
                    // The comparison is case-sensitive: "True" gives true, while "False", "true"
                    // or any other text gives false.
                    StatisticToggled = statisticToggled == bool.TrueString;
                }

                // Both values come from the "cookielaw" configuration section and are passed to
                // the JS loadScript function without checks.
                var url = Configuration["cookielaw:url"];
                var key = Configuration["cookielaw:key"];

                (JSRuntime as IJSInProcessRuntime)?.InvokeVoid("loadScript", url, new { key = key });
            }
        }

        /// <summary>
        /// Paired with the removal in Dispose; without it, a show event from the service could not
        /// reopen the modal.
        /// </summary>
        protected override void OnInitialized()
        {
            CookieService.CookieShowEvent += CookieService_CookieShowEvent;
        }

        /// <summary>
        /// Returns a completed task because nothing is awaited; the StateHasChanged call is what
        /// makes the modal reappear.
        /// </summary>
        private async Task CookieService_CookieShowEvent()
        {
            Visible = true;
            StateHasChanged();
            await Task.CompletedTask;
        }

        /// <summary>
        /// The preferences panel is also reset, so a reopened modal starts collapsed with the
        /// "preferences" button text.
        /// </summary>
        private void CloseCookieModal()
        {
            PreferenceVisible = false;
            Visible = false;
            CookieService.CloseModal();

            StateHasChanged();
        }

        /// <summary>
        /// Removing the handler stops the service from holding a reference to this component and
        /// calling into it after disposal.
        /// </summary>
        public void Dispose()
        {
            CookieService.CookieShowEvent -= CookieService_CookieShowEvent;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The sequence numbers come from a running counter, so they stay stable across renders
        /// only because every call below runs in the same fixed order with no branches; adding
        /// conditional content would shift every later number.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var seq = 0;

            // Renders a spacer component of the given type with Vertical set to true.
            void Spacer<TSpacer>() where TSpacer : IComponent
            {
                builder.OpenComponent<TSpacer>(seq++);
                builder.AddAttribute(seq++, "Vertical", true);
                builder.CloseComponent();
            }

            // Always uses the regular icon style; only the glyph and the size vary.
            void Icon(Icons icon, IconSize size)
            {
                builder.OpenComponent<IconComponent>(seq++);
                builder.AddAttribute(seq++, "Icon", icon);
                builder.AddAttribute(seq++, "Size", size);
                builder.AddAttribute(seq++, "IconStyle", IconStyle.Regular);
                builder.CloseComponent();
            }

            // One row made of a medium check icon and the localized text for the given key.
            void CheckLine(string textKey)
            {
                builder.OpenElement(seq++, "div");
                builder.AddAttribute(seq++, "class", "check-line");
                Icon(Icons.Check, IconSize.Medium);
                builder.AddMarkupContent(seq++, "\n");
                builder.OpenElement(seq++, "span");
                builder.AddContent(seq++, Loc[textKey].Value);
                builder.CloseElement();
                builder.CloseElement();
            }

            // The EventCallback is bound to this component, so it re-renders after the async
            // handler finishes.
            void Button(string cssClass, Func<Task> onClick, string text)
            {
                builder.OpenElement(seq++, "button");
                builder.AddAttribute(seq++, "class", cssClass);
                builder.AddAttribute(seq++, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
                builder.AddContent(seq++, text);
                builder.CloseElement();
            }

            // The backdrop stops click and mousedown propagation, so these events never reach
            // elements outside the modal.
            builder.OpenElement(seq++, "div");
            builder.AddAttribute(seq++, "class", "modal-bg " + VisibleClass);
            builder.AddEventStopPropagationAttribute(seq++, "onmousedown", true);
            builder.AddEventStopPropagationAttribute(seq++, "onclick", true);

            // A null CssClass falls back to empty, leaving only the fixed modal classes.
            builder.OpenElement(seq++, "div");
            builder.AddAttribute(seq++, "class", "modal-ctn cookies-modal " + (CssClass ?? string.Empty));
            builder.AddEventStopPropagationAttribute(seq++, "onclick", true);
            builder.AddEventStopPropagationAttribute(seq++, "onmousedown", true);

            // Header
            builder.OpenElement(seq++, "div");
            builder.AddAttribute(seq++, "class", "modal-header");
            builder.OpenElement(seq++, "div");
            Icon(Icons.Cookie, IconSize.Large);
            builder.CloseElement();
            builder.AddMarkupContent(seq++, "\n");
            builder.OpenElement(seq++, "div");
            builder.AddContent(seq++, Loc["Title"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(seq++, "\n");

            // Content
            builder.OpenElement(seq++, "div");
            // The "cookies-content" class is the element that ShowPreference asks JS to scroll.
            builder.AddAttribute(seq++, "class", "cookies-content modal-content content-scrollable " + CssScrollBottom);
            builder.OpenElement(seq++, "div");

            builder.OpenElement(seq++, "p");
            builder.AddContent(seq++, Loc["CookiesUsedIntroduceText"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(seq++, "\n");
            Spacer<Spacer4>();
            builder.AddMarkupContent(seq++, "\n");
            CheckLine("FunctioningWebsiteConsentText");
            builder.AddMarkupContent(seq++, "\n");
            CheckLine("MeasureAudienceConsentText");
            builder.AddMarkupContent(seq++, "\n");
            CheckLine("PersonalizedAdvertisingConsentText");
            builder.AddMarkupContent(seq++, "\n");
            Spacer<Spacer4>();
            builder.AddMarkupContent(seq++, "\n");
            builder.OpenElement(seq++, "p");
            builder.AddContent(seq++, Loc["ChangeChoiceText"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(seq++, "\n");
            Spacer<Spacer4>();
            builder.AddMarkupContent(seq++, "\n");

            // Preferences
            builder.OpenElement(seq++, "div");
            // Holds both category blocks and is hidden or shown through PreferenceCssClass.
            builder.AddAttribute(seq++, "class", "cookies " + (PreferenceCssClass ?? string.Empty));
            // The always-on category is static markup with fixed text that does not go through the
            // localizer.
            builder.AddMarkupContent(seq++,
                "<div class=\"cookies-category\"><div class=\"category-header\"><h6 class=\"title\">Fonctionnels</h6>\n" +
                "<h6 class=\"active\">Toujours activé</h6></div>\n" +
                "<div class=\"cookie-description\">Ces cookies sont indispensables au bon fonctionnement du site. Ils ne peuvent pas être désactivés.</div></div>\n");

            builder.OpenElement(seq++, "div");
            builder.AddAttribute(seq++, "id", "cookie-preference-id");
            builder.AddAttribute(seq++, "class", "cookies-category");
            builder.OpenElement(seq++, "div");
            builder.AddAttribute(seq++, "class", "category-header");
            builder.AddMarkupContent(seq++, "<h6 class=\"title\">Statistiques</h6>\n");
            builder.OpenElement(seq++, "div");
            builder.AddAttribute(seq++, "class", "active");
            // Value and ValueChanged give two-way binding: each flip writes StatisticToggled, but
            // nothing is stored until a footer button is clicked.
            builder.OpenComponent<ToggleSwitch>(seq++);
            builder.AddAttribute(seq++, "Value", StatisticToggled);
            builder.AddAttribute(seq++, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => StatisticToggled = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(seq++, "\n");
            builder.AddMarkupContent(seq++,
                "<div class=\"cookie-description\">Ces cookies permettent de recueillir de manière anonyme des données statistiques afin de comprendre les parcours des visiteurs et améliorer ainsi l’expérience utilisateur.</div>");
            builder.CloseElement();
            builder.CloseElement();

            // Closes the preferences panel and then the content wrapper opened with it.
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(seq++, "\n");
            Spacer<Spacer2>();
            builder.AddMarkupContent(seq++, "\n");

            // Footer
            builder.OpenElement(seq++, "div");
            builder.AddAttribute(seq++, "class", "cookies-footer modal-footer separator");
            builder.OpenElement(seq++, "div");
            builder.AddAttribute(seq++, "class", "flex-row centered-position");
            // The footer shows refuse, preferences/save and accept, in that order; only accept
            // uses the primary "cta" style.
            Button("btn-2 cta-2", OnDeclineClickAsync, Loc["RefuseButtonText"].Value);
            builder.AddMarkupContent(seq++, "\n");
            Button("btn-2 cta-2", ShowPreference, ShowOrSavePreferencesButtonText);
            builder.AddMarkupContent(seq++, "\n");
            Button("btn-2 cta", OnAcceptClickAsync, Loc["AcceptButtonText"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(seq++, "\n");

            builder.OpenElement(seq++, "div");
            builder.AddAttribute(seq++, "class", "coockie-cgv");
            Spacer<Spacer2>();
            builder.AddMarkupContent(seq++, "\n");
            // A reversed, link-styled call to action that opens the privacy policy in a new tab.
            builder.OpenComponent<CallToAction>(seq++);
            builder.AddAttribute(seq++, "Reversed", true);
            builder.AddAttribute(seq++, "CtaStyle", (CtaStyle?)CtaStyle.Link);
            builder.AddAttribute(seq++, "CtaSize", CtaSize.Medium);
            builder.AddAttribute(seq++, "CtaType", CtaType.Link);
            builder.AddAttribute(seq++, "href", "https://www.publisher.example/politique-de-confidentialite");
            builder.AddAttribute(seq++, "target", "_blank");
            builder.AddAttribute(seq++, "CtaText", Loc["GeneralDataProtectionPolicyLinkText"].Value);
            builder.CloseComponent();
            builder.CloseElement();

            // Closes the footer, the modal container and the backdrop, in that order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
