/*
 * Shows one contact's current profile with its icon and localized name, and lets a logged-in
 * administrator change it through a modal on desktop or an in-page panel on other screen sizes.
 * Both paths write the chosen profile into ViewModel.Model and send it. LoginService.UpdateUser is
 * used when the viewed contact is the authenticated user, and UpdateOtherUser otherwise. When that
 * call fails, the previous profile is put back. ViewModel.Profile holds the last saved profile and
 * feeds the read-only and edit-mode AccessCollapsible children, while ViewModel.Model.Profile is
 * what gets sent. The component also acts as a breadcrumb page and copies its ContactId parameter
 * into the view model during initialization.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Components.UserInformations.UserProfiles.AccessRights;
using Discovery.Client.Extensions;
using Discovery.Client.Helpers;
using Discovery.Client.Shared;
using Discovery.Dto.Enumerations;
using Discovery.Dto.Helpers;
using Discovery.ViewModels.ViewModel;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Discovery.Client.Components.UserInformations.UserProfiles
{
    public class UserAlternativeProfile : ZalnoMex.Blazor.MVVM.ViewBase<IUserProfileViewModel, UserModel>, IWithBreadcrumbPage
    {
        /// <summary>
        /// Added as a valueless attribute on each element this component opens; the raw anchor
        /// markup near the end of BuildRenderTree repeats the same literal, so both must change
        /// together.
        /// </summary>
        private const string CssScope = "b-qz88t753bo";

        private int _contactId;
        /// <summary>
        /// Captured by reference when the modal renders; ProfileEdit calls Show on it, so it is
        /// null until the first render has completed.
        /// </summary>
        private Modal _profileEditModal;
        private IModalOptions _profileEditModalOptions;
        /// <summary>
        /// Edit form inside the modal's sub-header; SaveProfileEditAsync reads its OveringProfile
        /// as the profile to save.
        /// </summary>
        private UserAlternativeEditProfile _profileEditModalContent;
        /// <summary>
        /// Three separate AccessCollapsible instances: one inside the desktop modal, one in the
        /// mobile edit panel, and a read-only one on the page that ProfileEdit refreshes after the
        /// modal closes.
        /// </summary>
        private AccessCollapsible _editAccessCollapsible;
        private AccessCollapsible _editAccessCollapsibleMobile;
        private AccessCollapsible _readAccessCollapsible;

        [Inject] public INavigationService NavigationService { get; set; }
        [Inject] private IStringLocalizer<UserProfile> Loc { get; set; }
        [Inject] private IUserService UserService { get; set; }
        [Inject] private IModalService ModalService { get; set; }
        [Inject] private ILoginService LoginService { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Parameter] public int ContactId { get; set; }
        /// <summary>
        /// Profile names offered to the edit forms and access lists, filled once in OnInitialized;
        /// the order they are added there is the order passed to the children.
        /// </summary>
        private List<string> _profiles = new();
        [Parameter] public RenderFragment<IModalOptions> UnsavedModalContent { get; set; }

        /// <summary>
        /// Compares the contact parameter with the authenticated user through UserService; it
        /// selects the self or other-user update call and the self or collaborator wording of modal
        /// texts.
        /// </summary>
        private bool IsSelfUser => UserService.IsAuthentifiedUser(ContactId);

        private Profile EnumProfile { get; set; }

        /// <summary>
        /// Empty while loading, so the outer div gains the loaded class only once the view model
        /// has finished loading.
        /// </summary>
        private string LoadedClass => !ViewModel.IsLoading ? "loaded" : string.Empty;

        /// <summary>
        /// Drives the mobile edit panel: true adds the visible class to it and, on non-desktop
        /// screens, the background overlay class.
        /// </summary>
        public bool IsEditMode { get; set; } = false;
        public bool HasSeveralAdmin { get; set; }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // OnInitialized runs once per component instance, so the ContactId parameter is copied
            // into the view model only here; a later parameter change does not reach it.
            this.ViewModel.ContactId = this.ContactId;

            _profiles.Add(ProfileHelper.ProfileToString(Profile.Discovery_Administrator));
            _profiles.Add(ProfileHelper.ProfileToString(Profile.Discovery_Accounting));
            _profiles.Add(ProfileHelper.ProfileToString(Profile.Discovery_Technical));
            _profiles.Add(ProfileHelper.ProfileToString(Profile.Discovery_Sales));
            _profiles.Add(ProfileHelper.ProfileToString(Profile.Discovery_TechnicalSales));
        }


        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // The explicit interface cast reaches SetupBreadcrumb through IWithBreadcrumbPage,
            // whose Url, Title and AllowedAncestorUrls members are implemented further down.
            await ((IWithBreadcrumbPage)this).SetupBreadcrumb();

            // The modal title depends on whether the viewed contact is the authenticated user; the
            // options are only built after the base initialization and breadcrumb setup have been
            // awaited.
            _profileEditModalOptions = new ModalOptions(ModalType.BackCancel, IsSelfUser ? Loc["ProfileEditModalTitle"] : Loc["ProfileEditCollabModalTitle"]) { CssClass = "modal-width-55" };
        }

        /// <summary>
        /// Returns a resource key, not text; the caller passes it through Loc. The key depends on
        /// whether UserService treats the current user's own contact id as authentified.
        /// </summary>
        private string GetModifyProfileTitle()
        {
            var authentifiedUserId = UserService.CurrentUser.ContactId;
            return UserService.IsAuthentifiedUser(authentifiedUserId) ? "ModifyYourProfile" : "ModifyProfile";
        }

        /// <summary>
        /// Matches the model's profile string against the Profile enum member names; any other
        /// value, including null, falls back to the accounting icon. For example "Discovery_Sales"
        /// gives Icons.Sales.
        /// </summary>
        private Icons GetProfileIcon()
        {
            return this.ViewModel.Model.Profile switch
            {
                nameof(Profile.Discovery_Accounting) => Icons.Accounting,
                nameof(Profile.Discovery_Administrator) => Icons.Collaborators,
                nameof(Profile.Discovery_Sales) => Icons.Sales,
                nameof(Profile.Discovery_Technical) => Icons.Technical,
                nameof(Profile.Discovery_TechnicalSales) => Icons.TechnicalSales,
                _=> Icons.Accounting
            };
        }

        /// <summary>
        /// Uses the saved profile string itself as the localizer key, so each profile needs a
        /// matching resource entry; ViewModel.Profile changes only after a successful save, so this
        /// shows the stored profile.
        /// </summary>
        private string GetProfileName()
        {
            return Loc[ViewModel.Profile];
        }

        /// <summary>
        /// Desktop path: waits for the modal to close and converts its result to a bool; true shows
        /// a success message worded for the user's own profile or for a collaborator's.
        /// </summary>
        private async Task ProfileEdit()
        {
            var validated = (bool)(await _profileEditModal.Show() as ModalBoolResult);

            if (validated)
            {
                if (IsSelfUser)
                {
                    await ModalService.ShowSuccessModal(Loc["MyProfileEditValidatedTitle"], Loc["MyProfileEditValidatedText"]);
                }
                else
                {
                    await ModalService.ShowSuccessModal(Loc["ProfileEditValidatedTitle"], Loc["ProfileEditValidatedText"]);
                }
            }

            // Refreshed whether or not the save went through, so the read-only list follows
            // ViewModel.Profile in both cases.
            _readAccessCollapsible.ForceRefresh();
        }

        /// <summary>
        /// Used as the save button's close function; it returns true unconditionally.
        /// </summary>
        private async Task<bool> OnValidateProfileEditModal(IModalOptions options)
        {
            return true;
        }

        /// <summary>
        /// Takes the profile chosen in the modal form and writes it into the model before sending.
        /// Self updates report a bool; other-user updates return a status code. On failure the
        /// model is reset from ViewModel.Profile, which still holds the last saved profile, and
        /// false is returned. Example: saved Discovery_Sales, form picks Discovery_Technical,
        /// server answers 403, so Model.Profile goes back to Discovery_Sales.
        /// </summary>
        public async Task<IModalResult> SaveProfileEditAsync()
        {
            ViewModel.Model.Profile = _profileEditModalContent.OveringProfile;

            if (this.IsSelfUser)
            {
                var success = await LoginService.UpdateUser(this.ViewModel.Model);
                if (!success)
                {
                    ViewModel.Model.Profile = ViewModel.Profile;
                    return new ModalBoolResult(false);
                }
            }
            else
            {
                var authenticatedUser = UserService.AuthentifiedUser;
                var response = await LoginService.UpdateOtherUser(this.ViewModel.Model, authenticatedUser);

                if (response is not (200 or 204)) // Not 200 or 204 => not success
                {
                    ViewModel.Model.Profile = ViewModel.Profile;
                    return new ModalBoolResult(false);
                }
            }

            // Reached only after a successful save; ViewModel.Profile is then aligned so the page
            // name and access lists show the new profile.
            LoginService.UpdateCurrentUserInfo(ViewModel.Model);
            ViewModel.Profile = ViewModel.Model.Profile;

            return new ModalBoolResult(true);
        }

        /// <summary>
        /// Wraps the confirmation dialog for the modal's reset button; the returned task yields
        /// true when the user chooses exit and false when they choose stay.
        /// </summary>
        private Func<IModalOptions, Task<bool>> GetCloseModalFunction()
        {
            return async options =>
            {
                return await ExitModalConfirmationAsync();
            };
        }

        /// <summary>
        /// Opens a second warning modal on top of the edit modal, with a close button and two
        /// buttons whose callbacks yield true (exit) and false (stay); TypedState carries that
        /// choice back.
        /// </summary>
        private async Task<bool> ExitModalConfirmationAsync()
        {
            ModalOptions modalOptions = new(ModalType.Warning, Loc["UnsaveTitle"],
                new ModalCloseButton(),
                new ModalButton(Loc["UnsaveExitButtonText"], true, ModalButton.BoolResult(true), "btn-2 cta-2"),
                new ModalButton(Loc["UnsaveStayButtonText"], true, ModalButton.BoolResult(false), "btn-2 cta"));

            var state = (await ModalService.ShowModal(options => builder =>
            {
                builder.AddContent(0, Loc["UnsaveExitText"].Value);
            }, modalOptions) as ModalResult<bool>);

            return state.TypedState;
        }

        /// <summary>
        /// Save button callback; it hands back the ModalBoolResult from SaveProfileEditAsync, which
        /// is false when the update failed.
        /// </summary>
        private ModalButtonCallback GetModalValidateButtonCallback()
        {
            return async (options, modal) =>
            {
                return await SaveProfileEditAsync();
            };
        }

        /// <summary>
        /// Mobile path: shows the in-page edit panel, forces a render and waits 100 ms so the panel
        /// is laid out before scrolling to the ProfileEditPositionForMobile anchor. If the JS
        /// runtime is not an in-process runtime, the cast gives null and the scroll is skipped.
        /// </summary>
        private async Task ProfileEditMobileShow()
        {
            IsEditMode = true;
            StateHasChanged();
            await Task.Delay(100);

            (JSRuntime as IJSInProcessRuntime)?.InvokeVoid("scrollToY", "ProfileEditPositionForMobile");
        }

        /// <summary>
        /// Hides the mobile panel the same way and scrolls back to the top; UpdateProfile also ends
        /// by calling it, whether the update succeeded or not.
        /// </summary>
        public async Task OnMobileCancel()
        {
            IsEditMode = false;
            StateHasChanged();
            await Task.Delay(100);

            (JSRuntime as IJSInProcessRuntime)?.InvokeVoid("ScrollToTop");
        }

        /// <summary>
        /// Mobile save: the selected profile is applied to both the model and ViewModel.Profile
        /// before the request. Both return to the captured previous value if the update fails,
        /// meaning false for self or any status other than 200 or 204 for others.
        /// </summary>
        public async Task UpdateProfile(string selectedProfile)
        {
            var currentProfile = this.ViewModel.Model.Profile;
            this.ViewModel.Model.Profile = selectedProfile;
            this.ViewModel.Profile = selectedProfile;

            if (this.IsSelfUser)
            {
                var success = await LoginService.UpdateUser(this.ViewModel.Model);
                if (!success)
                {
                    ViewModel.Model.Profile = currentProfile;
                    ViewModel.Profile = currentProfile;
                }
            }
            else
            {
                var authenticatedUser = UserService.AuthentifiedUser;
                var response = await LoginService.UpdateOtherUser(this.ViewModel.Model, authenticatedUser);

                if (response is not (200 or 204)) // Not 200 or 204 => not success
                {
                    ViewModel.Model.Profile = currentProfile;
                    ViewModel.Profile = currentProfile;
                }
            }

            // Called on both success and failure, with the model as it stands after any rollback.
            LoginService.UpdateCurrentUserInfo(ViewModel.Model);

            await OnMobileCancel();
        }

        #region IWithBreadcrumb

        /// <summary>
        /// Breadcrumb members; Title is always the localized default title, wrapped in an already
        /// completed task.
        /// </summary>
        public Task<string> Url => Task.FromResult(PageUrls.UserProfile);
        public Task<string> Title => WaitForUserInformationBreadcrumb();

        /// <summary>
        /// Only the personal information page of the same contact is listed as an allowed ancestor.
        /// </summary>
        public IEnumerable<string> AllowedAncestorUrls
        {
            get
            {
                yield return global::Discovery.ViewModels.ViewModel.PersonalInformationViewModel.ViewUrl(this.ContactId);
            }
        }

        private async Task<string> WaitForUserInformationBreadcrumb()
        {
            return await Task.FromResult(Loc["DefaultBreadcrumbTitle"].Value);
        }

        #endregion IWithBreadcrumb

        /// <summary>
        /// Builds the markup by hand with RenderTreeBuilder. Blazor diffs renders by the literal
        /// sequence numbers, so added calls need their own fixed numbers. Opens and closes must
        /// stay balanced: the outer div opened first stays open past the loading branch and the
        /// mobile background div.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Microsoft.AspNetCore.Components.Web.Extensions.Head.Title>(0);
            builder.AddAttribute(1, "Value", Loc["TitlePage"].Value);
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "user-profile page-loading-area " + LoadedClass);
            builder.AddAttribute(5, CssScope);

            if (ViewModel.IsLoading)
            {
                builder.OpenComponent<Loader>(6);
                builder.CloseComponent();
            }
            else
            {
                // Only a logged-in administrator sees a Modify button; it is disabled when the
                // view model says the viewed user is the logged-in user and reports no other
                // administrator.
                var isAdministrator = ViewModel.LoggedUserProfile == Profile.Discovery_Administrator.ToString();
                var modifyDisabled = ViewModel.IsSelfUser && !ViewModel.HasSeveralAdmin;

                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "profile-and-access-content");
                builder.AddAttribute(9, CssScope);

                builder.OpenComponent<Spacer4>(10);
                builder.AddAttribute(11, "Vertical", true);
                builder.CloseComponent();

                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "actual-profile");
                builder.AddAttribute(15, CssScope);

                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "actual-profile-icon");
                builder.AddAttribute(18, CssScope);
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "actual-profile-svg");
                builder.AddAttribute(21, CssScope);
                builder.OpenComponent<IconComponent>(22);
                builder.AddAttribute(23, "Icon", GetProfileIcon());
                builder.AddAttribute(24, "IconStyle", IconStyle.Regular);
                builder.AddAttribute(25, "Size", IconSize.Medium);
                builder.AddAttribute(26, "Disabled", true);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "actual-profile-infos");
                builder.AddAttribute(30, CssScope);
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "actual-profile-label");
                builder.AddAttribute(33, CssScope);
                builder.AddContent(34, Loc["CurrentProfile"].Value);
                builder.CloseElement();
                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "actual-profile-user");
                builder.AddAttribute(38, CssScope);
                builder.AddContent(39, GetProfileName());
                builder.CloseElement();

                // On desktop the button opens the edit modal; on other sizes it opens the in-page
                // panel instead.
                if (MediaQueries.IsDesktop && isAdministrator)
                {
                    builder.OpenComponent<CallToAction>(40);
                    builder.AddAttribute(41, "CtaSize", CtaSize.Auto);
                    builder.AddAttribute(42, "CtaStyle", CtaStyle.Primary);
                    builder.AddAttribute(43, "CtaText", Loc["Modify"].Value);
                    builder.AddAttribute(44, "disabled", modifyDisabled);
                    builder.AddAttribute(45, "OnClick", EventCallback.Factory.Create(this, ProfileEdit));
                    builder.CloseComponent();
                }
                else if (!MediaQueries.IsDesktop && isAdministrator)
                {
                    builder.OpenComponent<CallToAction>(46);
                    builder.AddAttribute(47, "CtaSize", CtaSize.Auto);
                    builder.AddAttribute(48, "CtaStyle", CtaStyle.Primary);
                    builder.AddAttribute(49, "CtaText", Loc["Modify"].Value);
                    builder.AddAttribute(50, "disabled", modifyDisabled);
                    builder.AddAttribute(51, "OnClick", EventCallback.Factory.Create(this, ProfileEditMobileShow));
                    builder.CloseComponent();
                }

                // Closes the info block, then the actual-profile row.
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenComponent<Spacer4>(53);
                builder.AddAttribute(54, "Vertical", true);
                builder.CloseComponent();

                // Shown only to an administrator whose Modify button is disabled, with a message
                // and a way to the user list; mobile gets a plain link, other sizes a link-style
                // button.
                if (isAdministrator && modifyDisabled)
                {
                    builder.OpenElement(55, "div");
                    builder.AddAttribute(56, "class", "cant-remove-admin-message");
                    builder.AddAttribute(57, CssScope);

                    builder.OpenElement(58, "div");
                    builder.AddAttribute(59, "class", "cant-remove-admin-header");
                    builder.AddAttribute(60, CssScope);
                    builder.OpenElement(61, "div");
                    builder.AddAttribute(62, "class", "force-color-disabled-info-svg");
                    builder.AddAttribute(63, CssScope);
                    builder.OpenComponent<IconComponent>(64);
                    builder.AddAttribute(65, "Icon", Icons.Info);
                    builder.AddAttribute(66, "IconStyle", IconStyle.Solid);
                    builder.AddAttribute(67, "Size", IconSize.Medium);
                    builder.AddAttribute(68, "Disabled", true);
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.OpenElement(70, "div");
                    builder.AddAttribute(71, "class", "cant-remove-admin-label");
                    builder.AddAttribute(72, CssScope);
                    // GetModifyProfileTitle returns a resource key, and the text is looked up
                    // here.
                    builder.AddContent(73, Loc[GetModifyProfileTitle()].Value);
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenComponent<Spacer2>(75);
                    builder.AddAttribute(76, "Vertical", true);
                    builder.CloseComponent();

                    builder.OpenElement(78, "div");
                    builder.AddAttribute(79, CssScope);
                    builder.OpenElement(80, "div");
                    builder.AddAttribute(81, "class", "cant-remove-admin-body");
                    builder.AddAttribute(82, CssScope);
                    // The resource text is rendered as raw markup, so any HTML in it is kept.
                    builder.AddContent(83, new MarkupString(Loc["ModifyProfileAltText"].Value));
                    builder.CloseElement();

                    builder.OpenComponent<Spacer2>(85);
                    builder.AddAttribute(86, "Vertical", true);
                    builder.CloseComponent();

                    if (MediaQueries.IsMobile)
                    {
                        builder.OpenElement(87, "a");
                        builder.AddAttribute(88, "href", PageUrls.Users);
                        builder.AddAttribute(89, CssScope);
                        builder.AddContent(90, Loc["GoToUserList"].Value);
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenComponent<CallToAction>(91);
                        builder.AddAttribute(92, "CtaStyle", CtaStyle.Tertiary);
                        builder.AddAttribute(93, "CtaType", CtaType.Link);
                        builder.AddAttribute(94, "CtaSize", CtaSize.Medium);
                        builder.AddAttribute(95, "href", PageUrls.Users);
                        builder.AddAttribute(96, "CtaText", Loc["GoToUserList"].Value);
                        builder.CloseComponent();
                    }

                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenComponent<Spacer4>(97);
                builder.AddAttribute(98, "Vertical", true);
                builder.CloseComponent();

                // Read-only access list for the saved profile; ProfileEdit calls ForceRefresh on
                // this captured reference.
                builder.OpenComponent<AccessCollapsible>(100);
                builder.AddAttribute(101, "IsEditMode", false);
                builder.AddAttribute(102, "Profiles", _profiles);
                builder.AddAttribute(103, "CurrentUserProfile", ViewModel.Profile);
                builder.AddComponentReferenceCapture(104, value => _readAccessCollapsible = (AccessCollapsible)value);
                builder.CloseComponent();

                builder.CloseElement();
            }

            builder.OpenElement(105, "div");
            // The overlay class applies only while the mobile panel is open on a non-desktop
            // screen.
            builder.AddAttribute(106, "class", !MediaQueries.IsDesktop && IsEditMode ? "profile-edit-mobile-background" : string.Empty);
            builder.AddAttribute(107, CssScope);
            builder.CloseElement();

            builder.CloseElement();

            // Anchor element targeted by scrollToY in ProfileEditMobileShow; it carries the scope
            // attribute literally.
            builder.AddMarkupContent(108, "\n<div id=\"ProfileEditPositionForMobile\" b-qz88t753bo></div>");

            // On non-desktop screens the edit panel stays rendered and is shown through the
            // visible class rather than being added and removed.
            if (!MediaQueries.IsDesktop)
            {
                builder.OpenElement(109, "div");
                builder.AddAttribute(110, "class", "profile-edit-mobile " + (IsEditMode ? "visible" : string.Empty));
                builder.AddAttribute(111, CssScope);

                builder.OpenComponent<Spacer3>(112);
                builder.AddAttribute(113, "Vertical", true);
                builder.CloseComponent();

                // This component is passed in as a parameter. The AccessCollapsible passed here is
                // captured further down, so it is null on the first render and filled on later
                // renders.
                builder.OpenComponent<UserAlternativeEditProfileMobile>(115);
                builder.AddAttribute(116, "UserAlternativeProfile", this);
                builder.AddAttribute(117, "Profiles", _profiles);
                builder.AddAttribute(118, "SelectedProfile", ViewModel.Profile);
                builder.AddAttribute(119, "AccessCollapsible", _editAccessCollapsibleMobile);
                builder.AddAttribute(120, "IsSelfUser", IsSelfUser);
                builder.AddAttribute(121, "UserModel", ViewModel.Model);
                builder.CloseComponent();

                builder.OpenComponent<Spacer3>(123);
                builder.AddAttribute(124, "Vertical", true);
                builder.CloseComponent();

                builder.OpenComponent<AccessCollapsible>(126);
                builder.AddAttribute(127, "IsEditMode", true);
                builder.AddAttribute(128, "Profiles", _profiles);
                builder.AddAttribute(129, "CurrentUserProfile", ViewModel.Profile);
                builder.AddComponentReferenceCapture(130, value => _editAccessCollapsibleMobile = (AccessCollapsible)value);
                builder.CloseComponent();

                builder.CloseElement();
            }

            // The modal is rendered in every case; ProfileEdit makes it appear by calling Show on
            // the captured reference.
            builder.OpenComponent<Modal>(131);
            builder.AddAttribute(132, "Options", _profileEditModalOptions);
            // The edit form lives in the sub-header and starts on the saved profile; its access
            // list reference is captured in the Content fragment, so it is only set once that has
            // rendered.
            builder.AddAttribute(133, "SubHeaderContent", (RenderFragment)(subHeader =>
            {
                subHeader.OpenComponent<UserAlternativeEditProfile>(134);
                subHeader.AddAttribute(135, "Profiles", _profiles);
                subHeader.AddAttribute(136, "SelectedProfile", ViewModel.Profile);
                subHeader.AddAttribute(137, "AccessCollapsible", _editAccessCollapsible);
                subHeader.AddAttribute(138, "IsSelfUser", IsSelfUser);
                subHeader.AddAttribute(139, "IsCreateUser", false);
                subHeader.AddAttribute(139, "UserModel", ViewModel.Model);
                subHeader.AddComponentReferenceCapture(140, value => _profileEditModalContent = (UserAlternativeEditProfile)value);
                subHeader.CloseComponent();
            }));
            builder.AddAttribute(141, "Content", (RenderFragment<IModalOptions>)(context => content =>
            {
                content.OpenComponent<AccessCollapsible>(142);
                content.AddAttribute(143, "IsEditMode", true);
                content.AddAttribute(144, "Profiles", _profiles);
                content.AddAttribute(145, "CurrentUserProfile", ViewModel.Profile);
                content.AddComponentReferenceCapture(146, value => _editAccessCollapsible = (AccessCollapsible)value);
                content.CloseComponent();
            }));
            // The reset button resolves false and uses the exit confirmation as its close
            // function; the save button runs SaveProfileEditAsync while showing its loading text.
            builder.AddAttribute(147, "Buttons", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<ModalSecondaryButton>(148);
                buttons.AddAttribute(149, "Text", Loc["ResetButtonText"].Value);
                buttons.AddAttribute(150, "Callback", ModalButton.BoolResult(false));
                buttons.AddAttribute(151, "CloseModalFunction", GetCloseModalFunction());
                buttons.CloseComponent();

                buttons.OpenComponent<ModalLoadingButton>(153);
                buttons.AddAttribute(154, "Text", Loc["SaveButtonTextShort"].Value);
                buttons.AddAttribute(155, "LoadingText", Loc["SaveButtonLoadingText"].Value);
                buttons.AddAttribute(156, "Callback", GetModalValidateButtonCallback());
                buttons.AddAttribute(157, "CloseModalFunction", new Func<IModalOptions, Task<bool>>(OnValidateProfileEditModal));
                buttons.CloseComponent();
            }));
            builder.AddAttribute(158, "CustomFooter", (RenderFragment)(footer =>
            {
                footer.OpenComponent<UserAlternativeEditProfileFooter>(159);
                footer.CloseComponent();
            }));
            // Captures the modal for ProfileEdit; calling ProfileEdit before the first render
            // would find it null.
            builder.AddComponentReferenceCapture(160, value => _profileEditModal = (Modal)value);
            builder.CloseComponent();
        }
    }
}
