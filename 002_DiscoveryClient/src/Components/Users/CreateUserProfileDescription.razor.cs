/*
 * Describes one chosen profile. On desktop it shows a panel with a localized header, the profile's
 * benefits, and an SVG arrow whose classes carry the chosen profile's position. On mobile it shows
 * a button that opens a full-screen NavMenuMobile with the same benefits. Each assignment of
 * UserProfile after the desktop panel has rendered scrolls that panel through JavaScript.
 * Media-query changes are subscribed in OnInitialized and released in Dispose, and each change
 * forces a re-render.
 */
using Discovery.Dto.Enumerations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;
using Discovery.Client.Shared;
using Discovery.Client.Components.UserInformations.UserProfiles;


namespace Discovery.Client.Components.Users
{

    public class CreateUserProfileDescription : ComponentBase, IDisposable
    {
        /// <summary>
        /// Captured from the benefits wrapper div in the desktop render; its Id is null until that
        /// element has been rendered.
        /// </summary>
        public ElementReference BodyElementReference { get; private set; }

        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        [Inject]
        private IStringLocalizer<CreateUser> Loc { get; set; }

        [Inject]
        private IStringLocalizer<UserProfile> UserProfileLoc { get; set; }

        [Inject]
        private IMediaQueriesService MediaQueriesService { get; set; }


        private string _userProfile;
        [Parameter]
        public string UserProfile
        {
            get
            {
                return this._userProfile;
            }
            set
            {
                this._userProfile = value;

                // Blazor assigns parameters before OnInitialized, so MediaQueries is still null on
                // the first assignment; testing the Id first skips that case because no element is
                // captured yet. The synchronous call needs the injected runtime to be in-process.
                if (BodyElementReference.Id != null && !MediaQueries.IsMobile)
                {
                    (JSRuntime as IJSInProcessRuntime).InvokeVoid("scrollToTop", BodyElementReference);
                }
            }
        }


        [Parameter]
        public Profile[] Profiles { get; set; }


        [Parameter]
        public IReadOnlyDictionary<string, UserProfilBenefitCollection> BenefitsForPages { get; set; }


        [Parameter]
        public bool HasTitle { get; set; }


        private MediaQueries MediaQueries { get; set; }

        /// <summary>
        /// Each header fills its localized format string's placeholder with the localized name of
        /// the chosen profile.
        /// </summary>
        private string HeaderText => string.Format(Loc["ProfileDescriptionTitle"], Loc[UserProfile]);

        private string MobileHeaderText => string.Format(Loc["MobileProfileDesciptionTitle"], Loc[UserProfile]);

        /// <summary>
        /// For Profiles A, B, C with B chosen and a title shown, this yields "offset-1 with-title";
        /// without a title the text ends in a space.
        /// </summary>
        private string ProfileOffsetClass => $"offset-{this.GetIndexOfProfile()} {(this.HasTitle ? "with-title" : string.Empty)}";
        private NavMenuMobile _mobileProfileBenefits;


        protected override void OnInitialized()
        {
            base.OnInitialized();

            MediaQueries = MediaQueriesService.GetMediaQueries()!;
            MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
        }


        /// <summary>
        /// Linear search by ToString name; a name not found falls back to 0, the same offset as the
        /// first profile.
        /// </summary>
        private int GetIndexOfProfile()
        {
            for (int i = 0; i < Profiles.Length; i++)
            {
                if (Profiles[i].ToString() == UserProfile)
                {
                    return i;
                }
            }
            return 0;
        }

        private void ShowMobileProfileBenefits()
        {
            // _mobileProfileBenefits is set by the component reference capture in the mobile
            // render, which is also the only render that contains the button calling this.
            _mobileProfileBenefits.OpenMenu();
        }


        private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
        {
            this.MediaQueries = mediaQueries;
            this.StateHasChanged();
        }


        public void Dispose()
        {
            MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
        }


        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!MediaQueries.IsMobile)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "profile-description");

                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "node header");
                builder.AddMarkupContent(4, "<span class=\"material-icons\">info</span>");
                // HeaderText is inserted as raw markup, so HTML inside the localized strings is
                // rendered, not shown as text.
                builder.AddContent(5, new MarkupString(HeaderText));
                builder.CloseElement();

                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "benefits-wrapper");
                // Feeds BodyElementReference, which the UserProfile setter passes to scrollToTop.
                builder.AddElementReferenceCapture(9, value => BodyElementReference = value);
                builder.OpenComponent<UserProfileBenefits>(10);
                builder.AddAttribute(11, "UserProfile", UserProfile);
                builder.AddAttribute(12, "BenefitsForPages", BenefitsForPages);
                builder.CloseComponent();
                builder.CloseElement();

                // With preserveAspectRatio none, the polygon stretches to whatever size the
                // element's classes give it.
                builder.OpenElement(14, "svg");
                builder.AddAttribute(15, "class", "arrow " + ProfileOffsetClass);
                builder.AddAttribute(16, "xmlns", "http://www.w3.org/2000/svg");
                builder.AddAttribute(17, "viewBox", "0 0 100 100");
                builder.AddAttribute(18, "preserveAspectRatio", "none");
                builder.AddMarkupContent(19, "<polygon vector-effect=\"non-scaling-stroke\" points=\"0 50 105 0 105 100\"></polygon>");
                builder.CloseElement();

                builder.CloseElement();
                return;
            }

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "consult-profile-benefits");
            builder.OpenElement(22, "button");
            builder.AddAttribute(23, "class", "btn-2 cta-2 s");
            builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => ShowMobileProfileBenefits()));
            builder.AddContent(25, UserProfileLoc["ConsultProfileBenefits"].Value);
            builder.CloseElement();
            builder.CloseElement();

            // The menu is part of every mobile render and is opened through OpenMenu from the
            // button; its header shows MobileHeaderText and its body shows the same benefits as
            // the desktop panel.
            builder.OpenComponent<NavMenuMobile>(27);
            builder.AddAttribute(28, "Display", NavMenuDisplay.Fullscreen);
            builder.AddAttribute(29, "class", "mobile-page-ctn");
            builder.AddAttribute(30, "style", "z-index: 999000;");
            builder.AddAttribute(31, "HeaderTemplate", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.AddContent(32, MobileHeaderText);
            }));
            builder.AddAttribute(33, "BodyTemplate", (RenderFragment)(bodyBuilder =>
            {
                bodyBuilder.OpenComponent<UserProfileBenefits>(34);
                bodyBuilder.AddAttribute(35, "UserProfile", UserProfile);
                bodyBuilder.AddAttribute(36, "BenefitsForPages", BenefitsForPages);
                bodyBuilder.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(37, value => _mobileProfileBenefits = (NavMenuMobile)value);
            builder.CloseComponent();
        }
    }
}
