/*
 * Shows the current-profile card: an icon and the localized name of the profile, a Modify button,
 * the profile's benefits through UserProfileBenefits, and, on non-mobile layouts, a
 * UserProfileCaption legend. The profile string is converted to a Profile value on initialization
 * and in Refresh. Both child components receive a benefits dictionary fetched from
 * UserProfileProvider. Media-query state is read from IMediaQueriesService at initialization and
 * on each change event, and it decides which Modify button layout appears. Clicking Modify enters
 * edit mode, which hides the buttons, and Refresh leaves it.
 */
using Discovery.Client.Components.Tutorials;
using Discovery.Dto.Helpers;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;
using static Privivan.Blazor.Components.Icon.IconsManager;
using Profile = Discovery.Dto.Enumerations.Profile;

namespace Discovery.Client.Components.UserInformations.UserProfiles
{
    public class UserProfileDetail : ComponentBase, IDisposable
    {
        /// <summary>
        /// Set by the reference capture during rendering; it stays null until the first render, so
        /// Refresh calls it with a null-conditional.
        /// </summary>
        private UserProfileBenefits _profileBenefits = null!;

        [Inject]
        private IStringLocalizer<UserProfile> Loc { get; set; } = null!;
        [Inject] 
        private IMediaQueriesService MediaQueriesService { get; set; } = null!;
        [Inject] 
        private UserProfileProvider UserProfileProvider { get; set; } = null!;

        [Parameter]
        public string UserProfile { get; set; } = null!;

        [Parameter]
        public string LoggedUserProfile { get; set; } = null!;

        [Parameter]
        public bool HasSeveralAdmin { get; set; }

        [Parameter]
        public bool IsSelfUser { get; set; }

        [Parameter]
        public EventCallback ModifyClicked { get; set; }

        public MediaQueries MediaQueries { get; set; } = null!;
        
        Profile EnumProfile { get; set; }

        /// <summary>
        /// True when the user views their own profile and is the only admin, so modifying is
        /// blocked.
        /// </summary>
        private bool DisableModify => (!HasSeveralAdmin && IsSelfUser);
        
        public bool EditMode { get; set; }

        /// <summary>
        /// Lets a holder switch profiles without new parameters. It updates the enum, leaves edit
        /// mode, and forwards the profile to the benefits child so its collapsibles refresh. It
        /// then re-renders.
        /// </summary>
        public void Refresh(string profile)
        {
            UserProfile = profile;
            EnumProfile = ProfileHelper.ProfileFromString(UserProfile);

            EditMode = false;
            _profileBenefits?.Refresh(UserProfile);
            
            StateHasChanged();
        }

        protected override void OnInitialized()
        {
            EnumProfile = ProfileHelper.ProfileFromString(UserProfile);
            
            // Subscribed on every initialization and unsubscribed in Dispose; the handler calls
            // StateHasChanged, so the component is re-rendered whenever the breakpoint changes.
            MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
            // Read here so that MediaQueries is set before the first render dereferences it.
            MediaQueries = MediaQueriesService.GetMediaQueries();
        }
        
        /// <summary>
        /// Unsubscribing stops the service from calling StateHasChanged on a disposed component.
        /// </summary>
        public void Dispose()
        {
            MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
        }

        private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
        {
            MediaQueries = mediaQueries;
            StateHasChanged();
        }

        /// <summary>
        /// Queries the provider on every call, and BuildRenderTree calls it twice on non-mobile
        /// layouts, once for each child.
        /// </summary>
        private IReadOnlyDictionary<string, UserProfilBenefitCollection> GetBenefitsForPages()
        {
            return UserProfileProvider.GetProfileBenefits(UserProfile);
        }

        /// <summary>
        /// Without a bound ModifyClicked handler the click does nothing and edit mode stays off.
        /// </summary>
        private async Task OnModifyClicked()
        {
            if (ModifyClicked.HasDelegate)
            {
                EditMode = true;
                await ModifyClicked.InvokeAsync();
            }
        }

        /// <summary>
        /// Profile.All and any unlisted value share the flashlight icon.
        /// </summary>
        private MarkupString GetProfileIcon()
        {
            return EnumProfile switch
            {
                Profile.All => GetSvg(Icons.FlashlightOn),
                Profile.Visitor => GetSvg(Icons.PersonPin),
                Profile.User => GetSvg(Icons.Createadminpanel),
                Profile.Repairer => GetSvg(Icons.Build),
                Profile.Store => GetSvg(Icons.Store),
                _ => GetSvg(Icons.FlashlightOn)
            };
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Modify is offered only when the logged-in user's profile string differs from the Visitor
            // name; the comparison is ordinal and case-sensitive.
            var canModify = LoggedUserProfile != Profile.Visitor.ToString();

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "user-profile-detail-ctn");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "user-profile-detail");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "header");
            builder.AddAttribute(6, "data-tutorial", TutorialManager.GetElementDataAttributes(new[] { 8 }));
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "icon");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "material-icons");
            builder.AddContent(11, GetProfileIcon());
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "label");
            builder.OpenElement(15, "div");
            builder.AddContent(16, Loc["CurrentProfile"].Value);
            builder.CloseElement();
            builder.OpenElement(18, "h3");
            // The raw profile string doubles as the resource key for its display name.
            builder.AddContent(19, Loc[UserProfile].Value);
            builder.CloseElement();
            builder.CloseElement();
            // The desktop button is still rendered when DisableModify is true; it then appears
            // disabled.
            if (canModify && !EditMode && !MediaQueries.IsMobile)
            {
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "modify");
                builder.OpenElement(22, "button");
                builder.AddAttribute(23, "class", "cta btn-2 s icon-left deactivable");
                builder.AddAttribute(24, "disabled", DisableModify);
                builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnModifyClicked));
                builder.AddMarkupContent(26, "<span class=\"material-icons\">create</span>");
                builder.OpenElement(27, "span");
                builder.AddContent(28, Loc["Modify"].Value);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.AddMarkupContent(29, "<div class=\"bottom-line\"></div>");
            builder.CloseElement();

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "body");
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "your-access");
            builder.AddContent(35, Loc["YourAccess"].Value);
            builder.CloseElement();
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "benefits-wrapper");
            builder.OpenComponent<UserProfileBenefits>(39);
            builder.AddAttribute(40, "UserProfile", UserProfile);
            builder.AddAttribute(41, "BenefitsForPages", GetBenefitsForPages());
            builder.AddAttribute(42, "MobileOverlay", false);
            // Keeps the child so that Refresh can push a new profile into it.
            builder.AddComponentReferenceCapture(43, component => _profileBenefits = (UserProfileBenefits)component);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // (!IsSelfUser || HasSeveralAdmin) is the negation of DisableModify, so on mobile the
            // button is left out rather than shown disabled, and its disabled attribute below is
            // always false.
            if (MediaQueries.IsMobile && !EditMode && canModify && (!IsSelfUser || HasSeveralAdmin))
            {
                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "modify centered-position");
                builder.OpenElement(46, "button");
                builder.AddAttribute(47, "class", "cta btn-2 m");
                builder.AddAttribute(48, "disabled", DisableModify);
                builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnModifyClicked));
                builder.OpenElement(50, "span");
                builder.AddContent(51, Loc["Modify"].Value);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            // The legend is left out on mobile layouts.
            if (!MediaQueries.IsMobile)
            {
                builder.OpenComponent<UserProfileCaption>(52);
                builder.AddAttribute(53, "BenefitsForPages", GetBenefitsForPages());
                builder.CloseComponent();
            }
            builder.CloseElement();
        }
    }
    
}
