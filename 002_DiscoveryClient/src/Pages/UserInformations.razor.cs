/*
 * Renders a contact's account pages: the personal information, preferences center or profile
 * section, chosen by the Page and ContactId route values. OnInitialized checks the section name
 * and fills in a missing contact id with redirects. It then sets the header view data and
 * subscribes to media query and user service events, which Dispose removes again.
 * OnParametersSetAsync gives each new contact a fresh title task and rebuilds the header links and
 * breadcrumb. That task is completed when UserService reports its CurrentUser. BuildRenderTree
 * picks a mobile or desktop header from the media queries and cascades this page to the section
 * component.
 */
using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Headers;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.Client.Components.Tutorials;
using Discovery.Client.Services;
using Discovery.Client.Shared;
using Discovery.ViewModels.ViewModel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.JSInterop;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using System.ComponentModel;
using ZalnoMex.Blazor.MVVM;
using Discovery.Client.Components.UserInformations.PersonalInformations;
using Discovery.Client.Components.UserInformations.PreferencesCenters;
using Discovery.Client.Components.UserInformations.UserProfiles;

namespace Discovery.Client.Pages
{
    [Authorize]
    [Authorize(Policy = "ContactCheck")]
    [Authorize(Policy = "PersonalInformationsPolicy")]
    [Route("/mon-compte/informations-personnelles/{Page}/{ContactId:int}")]
    [Route("/mon-compte/collaborateurs/{Page}/{ContactId:int}")]
    [Route("/mon-compte/informations-personnelles/{Page}")]
    [Route("/mon-compte/informations-personnelles")]
    public partial class UserInformations : ComponentBase, IWithBreadcrumbPage, IWithHeaderPage, IDisposable
    {
        /// <summary>
        /// Starts at -1 so the first OnParametersSetAsync always counts as a contact change, since
        /// route ids are ints and a missing one is 0.
        /// </summary>
        private int _previousContactId = -1;
        /// <summary>
        /// Backs Title and GetCurrentUserNameTask; replaced per contact in OnParametersSetAsync and
        /// completed from UserService_PropertyChanged.
        /// </summary>
        private TaskCompletionSource<string> _getCurrentUserNameTcs = new TaskCompletionSource<string>();
        /// <summary>
        /// Filled in OnInitializedAsync and read by BuildRenderTree to choose between the two
        /// profile components; it holds its default until the awaited authentication state arrives.
        /// </summary>
        private AuthenticationState _authenticationState = default;
        /// <summary>
        /// Show modal mobile
        /// </summary>
        private void NavMenuMobile_Show()
        {
            // _navMenuMobile is captured by the reference capture in BuildRenderTree, so it is
            // only set after a mobile render.
            _navMenuMobile.IsCollapsed = false;
        }

        protected override void OnInitialized()
        {
            // The bare route opens one's own "infos" section, as ".../infos" does below.
            if (Page is null)
            {
                // Execution continues after this navigation, so the checks below still run with
                // "infos" and the user's own id.
                Page = "infos";
                ContactId = UserService.AuthentifiedUser.ContactId;
                NavigationManager.NavigateTo(PersonalInformationViewModel.ViewUrl(ContactId));
            }
            // Only these three section names are rendered by BuildRenderTree; anything else
            // redirects and skips the rest of the setup, including the event subscriptions.
            if (Page != "preferences" && Page != "infos" && Page != "profil")
            {
                NavigationManager.NavigateTo(PageUrls.NotFound);
                return;
            }

            // Covers a missing or non-positive id, such as the "{Page}" route with no ContactId.
            if (ContactId < 1)
            {
                ContactId = UserService.AuthentifiedUser.ContactId;
                // Trailing '/' and '0' characters are trimmed before the id is appended, so
                // ".../infos" and ".../infos/0" both become ".../infos/42" for contact 42.
                NavigationManager.NavigateTo($"{NavigationManager.Uri.TrimEnd('/', '0')}/{ContactId}");
            }
            base.OnInitialized();
            // Header view data is cleared and then set for the image-style header before Refresh
            // publishes it.
            ViewBag.Clear();
            ViewBag.Set("HeaderClass", "img");
            ViewBag.Set("TitleClass", "title-light");
            ViewBag.Set("ImageUrl", "/images/header-img.jpg");
            ViewBag.Refresh();
            // Subscribed here and removed in Dispose; the handler re-renders when the layout
            // changes between mobile and desktop.
            MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
            MediaQueries = MediaQueriesService.GetMediaQueries();
            // Each section that uses an ErrorScroller gets its own handle, both bound to the JS
            // runtime.
            _errorScrollerHandlePersonalInfo = new ErrorScrollerHandle(JSRuntime);
            _errorScrollerHandleUserProfile = new ErrorScrollerHandle(JSRuntime);
            // Lets the page title task complete once the current user's data is loaded.
            UserService.PropertyChanged += UserService_PropertyChanged;
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // BuildRenderTree needs this state for the profile feature check.
            _authenticationState = await AuthenticationStateTask;
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // A new TaskCompletionSource is made only when the contact changes, so a title already
            // resolved for the same contact is kept across parameter updates.
            if (_previousContactId != ContactId)
            {
                _previousContactId = ContactId;
                _getCurrentUserNameTcs = new TaskCompletionSource<string>();
            }
            // The header links and breadcrumb are rebuilt on every parameter set, because the URLs
            // embed ContactId.
            await ((IWithHeaderPage)this).SetupNavigationLinks();
            await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // Detects that the page was reached under the users' URL, as with the collaborators
            // route.
            var fromUsers = NavigationService.Uri.Contains(PageUrls.Users, StringComparison.InvariantCultureIgnoreCase);
            if (firstRender && fromUsers && !NavigationService.Breadcrumb.Any(b => b.Url.Contains(PageUrls.Users)))
            {
                // Inserted at index 1, after the first node, and only if no node already points to
                // the users URL, so repeated first renders never add it twice.
                NavigationService.Breadcrumb.Insert(1, new BreadcrumbNode(Loc["CollaborateursTitle"], PageUrls.Users));
            }
        }
         /// <summary>
         /// Save new media queries
         /// </summary>
        private void MediaQueriesService_MediaQueriesChanged(MediaQueries mediaQueries)
        {
            // StateHasChanged is called because the event is raised outside the component's own
            // render cycle.
            MediaQueries = mediaQueries;
            StateHasChanged();
        }

        public void Dispose()
        {
            // Undoes both subscriptions made in OnInitialized.
            MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
            UserService.PropertyChanged -= UserService_PropertyChanged;
        }

        private string PersonalInformationsTutorialDataAttribute
        {
            get
            {
                // The admin tutorial variant is used when viewing another contact; ContactId 0 is
                // treated as the user's own page.
                return ContactId != 0 && ContactId != UserService.AuthentifiedUser.ContactId ? TutorialManager.GetElementDataAttributes((int)TutorialManager.PersonalInformations_Nav_Admin) : TutorialManager.GetElementDataAttributes((int)TutorialManager.PersonalInformations_Nav);
            }
        }
        private string PreferencesCenterTutorialDataAttribute
        {
            get
            {
                // Same own-or-other rule as the personal information attribute.
                return ContactId != 0 && ContactId != UserService.AuthentifiedUser.ContactId ? TutorialManager.GetElementDataAttributes((int)TutorialManager.PreferencesCenter_Nav_Admin) : TutorialManager.GetElementDataAttributes((int)TutorialManager.PreferencesCenter_Nav);
            }
        }
        private string UserProfileTutorialDataAttribute
        {
            get
            {
                // The profile tab has a single tutorial entry whatever contact is shown.
                return TutorialManager.GetElementDataAttributes((int)TutorialManager.Profiles_Nav);
            }
        }
        /// <summary>
        /// Name of the current user in a task
        /// </summary>
        public Task<string> GetCurrentUserNameTask => _getCurrentUserNameTcs?.Task ?? Task.FromResult(string.Empty);

        /// <summary>
        /// Gets the page URL
        /// </summary>
        public Task<string> Url => Task.FromResult(PersonalInformationViewModel.ViewUrl(ContactId));
        /// <summary>
        /// Unlike GetCurrentUserNameTask it has no empty-string fallback; it resolves when
        /// UserService reports CurrentUser for the current contact.
        /// </summary>
        public Task<string> Title => _getCurrentUserNameTcs.Task;

        /// <summary>
        /// URLs that may appear before this page in the breadcrumb trail: the users list and home.
        /// </summary>
        public IEnumerable<string> AllowedAncestorUrls
        {
            get
            {
                yield return PageUrls.Users;
                yield return PageUrls.Home;
            }
        }
        private void UserService_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(UserService.CurrentUser))
            {
                // TrySetResult keeps the first name set for the current task; later CurrentUser
                // changes are ignored until OnParametersSetAsync makes a new task.
                _getCurrentUserNameTcs.TrySetResult(UserService.CurrentUser.CompleteName);
            }
        }
        public string PageName
        {
            get
            {
                // Same rule as the tutorial attributes: a non-zero id other than the signed-in
                // user's selects the other-user page name.
                if (UserService.AuthentifiedUser.ContactId != ContactId && ContactId != 0)
                {
                    return "UsersPersonalInformationsInfos";
                }
                return "PersonalInformations";
            }
        }

        /// <summary>
        /// Implements of the GetHeaderUrlArguments method
        /// </summary>
        public Dictionary<string, object[]> GetHeaderUrlArguments()
        {
            // Each header link gets ContactId as its URL argument, so switching tabs keeps the
            // same contact.
            return new Dictionary<string, object[]>
            {
                ["PersonalInformations"] = new object[] { ContactId },
                ["PreferencesCenter"] = new object[] { ContactId },
                ["Profile"] = new object[] { ContactId }
            };
        }
        /// <summary>
        /// Implements of the GetHeaderAttributes method
        /// </summary>
        public Dictionary<string, Dictionary<string, object>> GetHeaderAttributes()
        {
            // Keys match those of GetHeaderUrlArguments; each link gets a data-tutorial attribute
            // from the properties above.
            return new Dictionary<string, Dictionary<string, object>>
            {
                ["PersonalInformations"] = new Dictionary<string, object>
                    {
                        ["data-tutorial"] = PersonalInformationsTutorialDataAttribute
                    },
                ["PreferencesCenter"] = new Dictionary<string, object>
                    {
                        ["data-tutorial"] = PreferencesCenterTutorialDataAttribute
                    },
                ["Profile"] = new Dictionary<string, object>
                    {
                        ["data-tutorial"] = UserProfileTutorialDataAttribute
                    }
            };

        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // MediaQueries is set in OnInitialized and updated by the media query handler, which
            // re-renders the page.
            if (MediaQueries.IsMobile)
            {
                // Sequence numbers are fixed per source position, so each branch uses its own
                // range for the diffing to stay stable.
                builder.OpenComponent<PageNavHeaderMobile>(0);
                builder.AddAttribute(1, "Links", NavigationLinks);
                builder.AddAttribute(2, "ContactId", ContactId);
                builder.AddAttribute(3, "CurrentPage", Page);
                builder.AddAttribute(4, "Onclick", EventCallback.Factory.Create(this, NavMenuMobile_Show));
                // Keying by ContactId makes the header be rebuilt rather than reused when the
                // contact changes.
                builder.SetKey(ContactId);
                builder.CloseComponent();
                builder.AddMarkupContent(5, "\n    ");
                builder.OpenComponent<NavMenuMobile>(6);
                builder.AddAttribute(7, "BodyTemplate", (RenderFragment)(bodyBuilder =>
                {
                    bodyBuilder.OpenComponent<PageNavHeader>(8);
                    bodyBuilder.AddAttribute(9, "Links", NavigationLinks);
                    bodyBuilder.SetKey(ContactId);
                    bodyBuilder.CloseComponent();
                }));
                // Stores the mobile menu so NavMenuMobile_Show can expand it from the header's
                // Onclick.
                builder.AddComponentReferenceCapture(10, value => _navMenuMobile = (NavMenuMobile)value);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<PageNavHeader>(11);
                builder.AddAttribute(12, "Links", NavigationLinks);
                // The desktop header is keyed by a hash of a contact-specific string, again so a
                // contact change recreates it.
                builder.SetKey($"PageNavHeader_{ContactId}".GetHashCode());
                builder.CloseComponent();
            }

            // IsFixed is true, so descendants receive this page once and are not notified of later
            // changes through the cascade.
            builder.OpenComponent<CascadingValue<UserInformations>>(13);
            builder.AddAttribute(14, "Value", this);
            builder.AddAttribute(15, "IsFixed", true);
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                // Each section branch returns after closing its component, so exactly one section
                // is rendered.
                if (Page == "preferences")
                {
                    contentBuilder.OpenComponent<PreferencesCenter>(17);
                    contentBuilder.AddAttribute(18, "ContactId", ContactId);
                    contentBuilder.AddAttribute(19, "SavedModalContent", (RenderFragment<IModalOptions>)(context => textBuilder =>
                        textBuilder.AddContent(20, Loc["ChangeOtherProfileModifiactionText"])));
                    contentBuilder.AddAttribute(21, "UnsavedModalContent", (RenderFragment<IModalOptions>)(context => textBuilder =>
                        textBuilder.AddContent(22, Loc["PreferencesCenterUnsavedPopupText"])));
                    contentBuilder.CloseComponent();
                    return;
                }

                if (Page == "infos")
                {
                    contentBuilder.OpenComponent<ErrorScroller>(23);
                    contentBuilder.AddAttribute(24, "Value", _errorScrollerHandlePersonalInfo);
                    contentBuilder.AddAttribute(25, "ChildContent", (RenderFragment)(scrollerBuilder =>
                    {
                        scrollerBuilder.OpenComponent<PersonalInformation>(26);
                        scrollerBuilder.AddAttribute(27, "ContactId", ContactId);
                        scrollerBuilder.AddAttribute(28, "UpdateCompanyName", (RenderFragment<IModalOptions>)(context => companyBuilder =>
                        {
                            companyBuilder.OpenComponent<CompanyName>(29);
                            // The company name editor can hide or show the hosting modal's footer
                            // through the modal options.
                            companyBuilder.AddAttribute(30, "HideFooter", EventCallback.Factory.Create(this, context.Modal.HideFooter));
                            companyBuilder.AddAttribute(31, "ShowFooter", EventCallback.Factory.Create(this, context.Modal.ShowFooter));
                            companyBuilder.AddAttribute(32, "SavedModalContent", (RenderFragment<IModalOptions>)(companynamecontext => textBuilder =>
                                textBuilder.AddContent(33, Loc["CompanyNameSavedPopupText"])));
                            // Hands the rendered CompanyName to the modal as its content.
                            companyBuilder.AddComponentReferenceCapture(34, value => context.Modal.RenderedContent = (CompanyName)value);
                            companyBuilder.CloseComponent();
                        }));
                        scrollerBuilder.AddAttribute(35, "SavedModalContent", (RenderFragment<IModalOptions>)(context => textBuilder =>
                            textBuilder.AddContent(36, Loc["ChangeOtherProfileModifiactionText"])));
                        scrollerBuilder.AddAttribute(37, "UnsavedModalContent", (RenderFragment<IModalOptions>)(context => textBuilder =>
                            textBuilder.AddContent(38, Loc["PreferencesCenterUnsavedPopupText"])));
                        scrollerBuilder.CloseComponent();
                    }));
                    contentBuilder.CloseComponent();
                    return;
                }

                // The classic UserProfile is shown when the UserAlternativeProfile batch set
                // cannot be displayed for this configuration and authentication state.
                if (Page == "profil" && !DeliveryHelper.CanDisplayCode(BatchSets.UserAlternativeProfile, Configuration, _authenticationState))
                {
                    contentBuilder.OpenComponent<ErrorScroller>(39);
                    contentBuilder.AddAttribute(40, "Value", _errorScrollerHandleUserProfile);
                    contentBuilder.AddAttribute(41, "ChildContent", (RenderFragment)(scrollerBuilder =>
                    {
                        scrollerBuilder.OpenComponent<UserProfile>(42);
                        scrollerBuilder.AddAttribute(43, "ContactId", ContactId);
                        scrollerBuilder.AddAttribute(44, "SavedModalContent", (RenderFragment<IModalOptions>)(context => textBuilder =>
                            textBuilder.AddContent(45, Loc["ChangeOtherProfileModifiactionText"])));
                        scrollerBuilder.AddAttribute(46, "OtherSavedModalContent", (RenderFragment<IModalOptions>)(context => textBuilder =>
                        {
                            textBuilder.OpenElement(47, "div");
                            textBuilder.AddAttribute(48, "class", "modal-min-width");
                            textBuilder.OpenElement(49, "div");
                            textBuilder.AddContent(50, Loc["ChangeOtherProfileModifiactionText"]);
                            textBuilder.CloseElement();
                            // A line break separates the saved message from the notice that an
                            // email was sent.
                            textBuilder.AddMarkupContent(51, "\n                        <br>\n                        ");
                            textBuilder.OpenElement(52, "div");
                            textBuilder.AddContent(53, Loc["ChangeOtherProfileEmailSendedText"]);
                            textBuilder.CloseElement();
                            textBuilder.CloseElement();
                        }));
                        scrollerBuilder.AddAttribute(54, "UnsavedModalContent", (RenderFragment<IModalOptions>)(context => textBuilder =>
                            textBuilder.AddContent(55, Loc["PreferencesCenterUnsavedPopupText"])));
                        scrollerBuilder.CloseComponent();
                    }));
                    contentBuilder.CloseComponent();
                    return;
                }

                // Otherwise the alternative profile component is shown, with only the contact id
                // passed.
                if (Page == "profil" && DeliveryHelper.CanDisplayCode(BatchSets.UserAlternativeProfile, Configuration, _authenticationState))
                {
                    contentBuilder.OpenComponent<UserAlternativeProfile>(56);
                    contentBuilder.AddAttribute(57, "ContactId", ContactId);
                    contentBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
    }
}
