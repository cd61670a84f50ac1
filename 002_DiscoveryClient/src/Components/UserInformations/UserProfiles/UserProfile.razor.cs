/*
 * Shows one user's profile and lets the viewer change that user's profile type through a form. The
 * contact id parameter is resolved through UserService and passed to the view model, which drives
 * loading, validation and saving. Clicking modify in the detail component enters edit mode and
 * renders a form. The form's EditContext flows back through ReverseCascadingEditContext into the
 * EditContext property, which hands it to the view model and the error scroller. The save button
 * is paired by id with SaveViewAsync, and view-model save events drive its loading state. The
 * component also supplies breadcrumb data and starts a desktop tutorial whose steps depend on
 * whether the current user is the authenticated one.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Buttons;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Components.Tutorials;
using Discovery.Client.Components.Users;
using Discovery.Client.Shared;
using Discovery.Dto.Enumerations;
using Discovery.ViewModels.ViewModel;
using Privivan.Blazor.Components.CallToAction;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web.Extensions.Head;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Threading.Tasks;

namespace Discovery.Client.Components.UserInformations.UserProfiles
{
    /// <summary>
    /// Pairs the save LoadingButton id with SaveViewAsync and the LoadingButtonStart and
    /// LoadingButtonEnd events by name. LoadingButtonManager.SetupComponent and DisposeComponent
    /// are called with this instance at the start and end of the component's life. The nameof
    /// arguments make a rename of these members fail to compile until the attribute is updated.
    /// </summary>
    [LoadingButtonEvents(SaveLoadingButtonId, nameof(SaveViewAsync), nameof(LoadingButtonStart), nameof(LoadingButtonEnd))]
    public class UserProfile : ViewBase<IUserProfileViewModel, UserModel>, IWithBreadcrumbPage
    {
        // Localizer
        [Inject] private IStringLocalizer<UserProfile> Loc { get; set; }
        // JSRuntime
        [Inject] public IJSRuntime JSRuntime { get; set; }
        // UserService
        [Inject] public IUserService UserService { get; set; }
        // NavigationService
        [Inject] public INavigationService NavigationService { get; set; }
        // ModalService
        [Inject] public IModalService ModalService { get; set; }
        // TutorialTexts
        [Inject] private IStringLocalizer<TutorialText> TutorialLoc { get; set; }
        // TutorialsManager
        [Inject] private TutorialManager Tutorials { get; set; }
        // LocalStorageService
        [Inject] private Blazored.LocalStorage.ILocalStorageService LocalStorageService { get; set; }    
        // UserProfileProvider
        [Inject] private UserProfileProvider UserProfileProvider { get; set; }
        // Configuration
        [Inject] private IConfiguration Configuration { get; set; }

        // ContactId
        private int _contactId;
        /// <summary>
        /// The setter does not keep the raw value. It stores whatever UserService.SelectedContactId
        /// returns for it, so reading ContactId can give a different id than the one the parent
        /// passed. OnInitialized, IsSelfUser and AllowedAncestorUrls all read this resolved id.
        /// </summary>
        [Parameter]
        public int ContactId
        {
            get => _contactId;
            set
            {
                // This runs each time Blazor assigns parameters, so the id is resolved again on
                // every parameter update, not only the first.
                _contactId = UserService.SelectedContactId(value);
            }
        }
        // SavedModalContent
        [Parameter]
        public RenderFragment<IModalOptions> SavedModalContent { get; set; }
        // OtherSavedModalContent
        [Parameter]
        public RenderFragment<IModalOptions> OtherSavedModalContent { get; set; }
        // ExitUnsavedModalContent
        [Parameter]
        public RenderFragment<IModalOptions> UnsavedModalContent { get; set; }
        // SaveOkModal
        public IModalOptions SavedModalOptions { get; private set; }
        // ErrorScrollerHandle
        [CascadingParameter] private ErrorScrollerHandle ErrorScrollerHandle { get; set; }

        // EditMode
        private bool _editMode;   
        // ProfileDetail
        private UserProfileDetail _profileDetail;
        // NewProfileBenefits
        private readonly UserProfileBenefits _newProfileBenefits;
        // TagIdToScroll
        private string _tagIdToScroll;
        // ErrorScrollerInitialized
        private bool _errorScrollerInitialized;

        // EditContext
        private EditContext _editContext;
        /// <summary>
        /// Assigned from the ValueChanged callback of ReverseCascadingEditContext inside the
        /// EditForm. That is how the form's own EditContext reaches this component.
        /// </summary>
        private EditContext EditContext
        {
            get => _editContext;
            set
            {
                // Does nothing when the incoming value equals the held one. Re-renders that report
                // the same context therefore do not unregister and register it again with the
                // error scroller.
                if (!EqualityComparer<EditContext>.Default.Equals(value, _editContext))
                {
                    // Dispose last EditContext
                    if (_errorScrollerInitialized)
                    {
                        // Guarded by the flag because, before the first registration, there is no
                        // earlier context to remove from ErrorScrollerHandle.
                        ErrorScrollerHandle.Unregister(_editContext);
                    }

                    // Assign new edit context
                    _editContext = value;
                    // Keeps ViewModel.EditContext and the context registered with the error
                    // scroller the same instance. This matters because SaveViewAsync validates
                    // through the view model and then focuses errors through the scroller.
                    ViewModel.EditContext = value;

                    // Register editContext in ErrorScrollerHandle
                    var headerClassId = "section";
                    // Uses the header class "section", the same key given as the form id at 591
                    // and 603 and as the scroll target in OnModifyClicked. The remaining arguments
                    // are left null or default.
                    ErrorScrollerHandle.Register(
                        _editContext,
                        null,
                        default(ElementReference?),
                        null,
                        headerClassId);

                    // Set after the first registration and never reset. From then on, every
                    // replaced context is unregistered before the new one is stored.
                    _errorScrollerInitialized = true;
                }
            }
        }

        // LoadingButton events
        public event System.Action LoadingButtonStart;
        /// <summary>
        /// Raised only by ViewModel_SaveStart and ViewModel_SaveEnd, which relay the view model's
        /// save events to the loading button named in the class attribute.
        /// </summary>
        public event System.Action LoadingButtonEnd;
        /// <summary>
        /// The same constant is used in the class attribute and as the Id of the LoadingButton
        /// rendered at 637. That shared value is what pairs the rendered button with SaveViewAsync.
        /// </summary>
        public const string SaveLoadingButtonId = "D8D1F58E-6609-41D5-844F-8429CD1508AD";

        // Profiles
        private Profile[] Profiles => ViewModel.AvailableProfiles.Select(s => (Profile)System.Enum.Parse(typeof(Profile), s)).ToArray();

        /// <summary>
        /// Returns a localizer key, not display text. The caller passes it through Loc. The key
        /// depends on UserService.CurrentUser's contact id, not on ContactId. If that id is the
        /// authenticated user, the result is "ModifyYourProfile"; otherwise it is "ModifyProfile".
        /// </summary>
        private string GetModifyProfileTitle()
        {
            int connectedContactId = UserService.CurrentUser.ContactId;
            if (UserService.IsAuthentifiedUser(connectedContactId))
            {
                return "ModifyYourProfile";
            }
            return "ModifyProfile";
        }

        /// <summary>
        /// Returns the benefit collections keyed by string for the profile currently selected in
        /// the form, so the result follows ViewModel.NewProfile as the selection changes.
        /// </summary>
        private IReadOnlyDictionary<string, UserProfilBenefitCollection> GetBenefitsForPages()
        {
            return UserProfileProvider.GetProfileBenefits(ViewModel.NewProfile);
        }

        // LoadedClass
        private string LoadedClass => !ViewModel.IsLoading ? "loaded" : string.Empty;
        /// <summary>
        /// Compares the resolved ContactId with the authenticated user. SaveViewAsync uses it to
        /// pick which saved-modal content to show. Rendering uses ViewModel.IsSelfUser instead.
        /// </summary>
        private bool IsSelfUser => UserService.IsAuthentifiedUser(ContactId);

        /// <summary>
        /// LoadingButtonManager is set up first. The save handlers are attached before
        /// base.OnInitialized runs, so they are in place for anything the base initialization
        /// triggers.
        /// </summary>
        protected override void OnInitialized()
        {
            LoadingButtonManager.SetupComponent(this);

            ViewModel.SaveStart += ViewModel_SaveStart;
            ViewModel.SaveEnd += ViewModel_SaveEnd;
            base.OnInitialized();

            // The view model is given the resolved contact id, not the raw parameter value.
            ViewModel.ContactId = ContactId;
            // A single OK-style modal configuration, shared by both saved-content fragments that
            // SaveViewAsync can show.
            SavedModalOptions = new ModalOptions(ModalType.Ok, Loc["SaveOkTitle"]
            , new ModalCloseButton(false));
            // A yes/no modal configuration whose exit button returns true and whose stay button
            // returns false. It is handed to the view model together with UnsavedModalContent at
            // 172.
            ViewModel.UnsavedModalOptions = new ModalOptions(ModalType.YesNoViewDefined, Loc["UnsaveTitle"]
                , new ModalCloseButton(true)
                , new ModalButton(Loc["UnsaveExitButtonText"], true, ModalButton.BoolResult(true)
                , "btn-2 cta-2")
                , new ModalButton(Loc["UnsaveStayButtonText"], true, ModalButton.BoolResult(false)
                , "btn-2 cta"));
            
            ViewModel.UnsavedModalContent = UnsavedModalContent;

            // Subscribed so that a successful save leaves edit mode and refreshes the detail
            // component, through ViewModel_ProfileSaved.
            ViewModel.ProfileSaved += ViewModel_ProfileSaved;
        }

        /// <summary>
        /// The breadcrumb is set up only after base initialization has finished. The call is made
        /// through the IWithBreadcrumbPage interface type rather than on the class.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
        }

        /// <summary>
        /// Relays the view model's save start to the loading button event. The null-conditional
        /// call does nothing when no handler is attached.
        /// </summary>
        private void ViewModel_SaveStart()
        {
            LoadingButtonStart?.Invoke();
        }

        /// <summary>
        /// Relays the view model's save end to the loading button so it leaves its loading state.
        /// </summary>
        private void ViewModel_SaveEnd()
        {
            LoadingButtonEnd?.Invoke();
        }

        /// <summary>
        /// Enters edit mode and sets "section" as the pending scroll target. After the forced
        /// re-render shows the form, OnAfterRenderAsync scrolls to it. The method is synchronous
        /// and returns a completed task to fit the EventCallback.
        /// </summary>
        private Task OnModifyClicked()
        {
            _editMode = true;
            _tagIdToScroll = "section";
            StateHasChanged();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs after every render, so the scroll step is guarded by a pending target. The tutorial
        /// runs only on the first render.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Scrolls through a synchronous in-process JS call.
            if (!string.IsNullOrEmpty(_tagIdToScroll))
            {
                (JSRuntime as IJSInProcessRuntime).InvokeVoid("scrollToY", _tagIdToScroll);
                // Clearing the target makes the scroll happen once per modify click. Without it,
                // every later render would scroll again.
                _tagIdToScroll = string.Empty;
            }
            if (firstRender)
            {
                // Started only after the first render, when the page elements the tutorial points
                // at exist.
                await RunTutorial();
            }
        }

        /// <summary>
        /// Triggered by the view model after a save. It uses the null-conditional operator because
        /// _profileDetail is only set once the detail component has been rendered and captured.
        /// </summary>
        private void ViewModel_ProfileSaved()
        {
            _editMode = false;
            _profileDetail?.Refresh(ViewModel.Profile);
            StateHasChanged();
        }

        /// <summary>
        /// Discards the view model's changes first, then leaves edit mode both here and in the
        /// detail component. The EventCallback created with this component as receiver re-renders
        /// it once the task completes.
        /// </summary>
        private async Task Cancel()
        {
            await ViewModel.DiscardChangeAsync();
            _editMode = false;
            _profileDetail.EditMode = false;
        }
        /// <summary>
        /// Invoked through the LoadingButtonEvents pairing, not through a click handler in the
        /// markup. When validation fails, it focuses the first invalid input, re-renders and stops
        /// before saving. When the save returns false, it shows nothing here.
        /// </summary>
        private async Task SaveViewAsync()
        {
            // validate
            if (!await ViewModel.ValidateForm())
            {
                // Relies on the EditContext registered with ErrorScrollerHandle in the EditContext
                // setter.
                await ErrorScrollerHandle.FocusInErrorInput();
                StateHasChanged();
                return;
            };

            // save in db 
            var isSuccess = await ViewModel.SaveAsync();
            // if save ok
            if (isSuccess)
            {
                // show popup
                if (IsSelfUser)
                {
                    // Both branches share SavedModalOptions and differ only in content: this one
                    // is shown when the viewed contact is the authenticated user.
                    await ModalService.ShowModal(SavedModalContent, SavedModalOptions); // Profile
                }
                else
                {
                    // Shown when an administrator or another user saves someone else's profile,
                    // because IsSelfUser is false.
                    await ModalService.ShowModal(OtherSavedModalContent, SavedModalOptions); // Profile
                }
            }
        }

        /// <summary>
        /// Paired with LoadingButtonManager.SetupComponent in OnInitialized.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            LoadingButtonManager.DisposeComponent(this);
        }

        #region Breadcrumb

        /// <summary>
        /// Fixed page URL for the breadcrumb, wrapped in a completed task.
        /// </summary>
        public Task<string> Url => Task.FromResult(PageUrls.UserProfile);
        /// <summary>
        /// Resolves to the localized default title.
        /// </summary>
        public Task<string> Title => WaitForUserInformationBreadcrumb();
        /// <summary>
        /// Yields exactly one allowed ancestor, the personal information page built for this
        /// resolved ContactId.
        /// </summary>
        public IEnumerable<string> AllowedAncestorUrls
        {
            get
            {
                yield return PersonalInformationViewModel.ViewUrl(ContactId);
            }
        }

        /// <summary>
        /// Returns the localized value through an already completed task.
        /// </summary>
        private async Task<string> WaitForUserInformationBreadcrumb()
        {
            return await Task.FromResult(Loc["DefaultBreadcrumbTitle"].Value);
        }

        #endregion

        #region Tutorial

        /// <summary>
        /// Skipped entirely on mobile. Otherwise it starts the tutorial at step index 0, with local
        /// storage and configuration passed through to the tutorial manager.
        /// </summary>
        private async Task RunTutorial()
        {
            if (MediaQueries.IsMobile)
            {
                return;
            }
            await Tutorials.StartTutorial(GetTutorialOptions(Tutorials, UserService, TutorialLoc)
                , GetTutorialNavigationInfos(UserService),
                0, LocalStorageService, Configuration, false);
        }

        /// <summary>
        /// Compares CurrentUser with AuthentifiedUser by contact id. Both branches pass the same
        /// eleven step names and differ only in order. When viewing oneself, the plain pages come
        /// before the admin pages; otherwise the admin pages come right after Header. The tutorial
        /// is always chosen for the authenticated user's profile.
        /// </summary>
        public static TutorialOptions GetTutorialOptions(TutorialManager tutorialManager, IUserService userService, IStringLocalizer<TutorialText> loc)
        {
            if (userService.CurrentUser.ContactId == userService.AuthentifiedUser.ContactId)
            {
                return tutorialManager.GetTutorial(userService.AuthentifiedUser.Profile, loc, 
                    new string[] { nameof(TutorialManager.Welcome), nameof(TutorialManager.LeftMenu), nameof(TutorialManager.Header), nameof(TutorialManager.Profiles), nameof(TutorialManager.PersonalInformations), nameof(TutorialManager.PreferencesCenter), 
                        nameof(TutorialManager.UserList), nameof(TutorialManager.UserList_Admin), nameof(TutorialManager.PersonalInformations_Admin), nameof(TutorialManager.PreferencesCenter_Admin), nameof(TutorialManager.Profiles_Admin) });
            }

            return tutorialManager.GetTutorial(userService.AuthentifiedUser.Profile, loc, 
                new string[] { nameof(TutorialManager.Welcome), nameof(TutorialManager.LeftMenu), nameof(TutorialManager.Header), nameof(TutorialManager.Profiles_Admin), nameof(TutorialManager.PersonalInformations_Admin), nameof(TutorialManager.PreferencesCenter_Admin), 
                    nameof(TutorialManager.UserList), nameof(TutorialManager.UserList_Admin), nameof(TutorialManager.PersonalInformations), nameof(TutorialManager.PreferencesCenter), nameof(TutorialManager.Profiles) });
        }

        /// <summary>
        /// Builds the click script the tutorial uses to move between steps, starting from the user
        /// profile page. Each entry names the element data attribute of one step. It then lists the
        /// clicks to perform going forward (NextClicks) or backward (PreviousClicks). Optionally, a
        /// click waits for a selector to appear before continuing. The branch is chosen by the same
        /// CurrentUser versus AuthentifiedUser test as GetTutorialOptions, so the two stay in
        /// matching order.
        /// </summary>
        public static NavigationInfos GetTutorialNavigationInfos(IUserService userService)
        {
            NavigationInfos NavigationInfos = new NavigationInfos();
            NavigationInfos.StartUrl = PageUrls.UserProfile;

            // Self-view branch with eleven steps. The first four are Home, PersonalInformations,
            // UserProfile and PreferencesCenter. Moving on from PreferencesCenter clicks the
            // user-list nav link and waits for ".datagrid-header".
            if (userService.CurrentUser.ContactId == userService.AuthentifiedUser.ContactId)
            {
                // The second half covers UserList, then Profiles_Admin, which opens a modal and
                // waits for ".modal-bg". ClosePopover clicks ".close" in both directions.
                // ShowOtherUser follows, opening another user and waiting for UserProfile_Admin.
                // The script ends with PreferencesCenter_Admin and PersonalInformations_Admin.
                NavigationInfos.Infos.AddRange(
                    new NavigationInfo[] {              
                        // Home
                        new NavigationInfo()
                        {
                            // The Home step only moves forward, by clicking the element matched by
                            // the PersonalInformations selector.
                            CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(NavigationPages.Home),
                            NextClicks = new(){ new(){TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.PersonalInformations)}}
                        },
                        // UserProfile
                        new NavigationInfo()
                        {
                            CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(NavigationPages.PersonalInformations),
                            NextClicks = new(){ new(){TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.UserProfile) } }
                        },
                        new NavigationInfo()
                        {
                            CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(NavigationPages.UserProfile),
                            PreviousClicks = new() { new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.PersonalInformations) } },
                            NextClicks = new() { new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.PreferencesCenter) } }
                        },
                        new NavigationInfo()
                        {
                            CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(NavigationPages.PreferencesCenter),
                            PreviousClicks = new() { new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.UserProfile) } },
                            NextClicks = new(){ new (){ TargetQuerySelector = "[data-tutorialnav='user-list']", WaitForElementQuerySelector = ".datagrid-header", Restart = true } }
                        },
                        // UserList
                        new NavigationInfo()
                        {
                            CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(NavigationPages.UserList),
                            PreviousClicks = new() { 
                                new() { TargetQuerySelector = "[data-tutorialnav='personal-informations']", WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.PreferencesCenter) },
                                new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.PreferencesCenter), Restart = true } }
                        },
                        new NavigationInfo()
                        {
                            CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(NavigationPages.Profiles_Admin),
                            NextClicks = new() { new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.Profiles_Admin), WaitForElementQuerySelector = ".modal-bg", Restart = true } }
                        },
                        new NavigationInfo()
                        {
                            CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(NavigationPages.ClosePopover),
                            PreviousClicks = new() { new() { TargetQuerySelector = ".close" } },
                            NextClicks = new() { new() { TargetQuerySelector = ".close" } }
                        },
                        // ShowOtherUser
                        new NavigationInfo()
                        {
                            CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(NavigationPages.ShowOtherUser),
                            PreviousClicks = new() { new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.Profiles_Admin), WaitForElementQuerySelector = ".modal-bg", Restart = true } },
                            NextClicks = new() { new() { TargetQuerySelector = "[data-tutorialnav='show-other-user']", WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.UserProfile_Admin), Restart = true } }
                        },
                        new NavigationInfo()
                        {
                            CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(NavigationPages.UserProfile_Admin),
                            PreviousClicks = new() {
                                new() { TargetQuerySelector = "[data-tutorialnav='user-list']", WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.ShowOtherUser), Restart = true } },
                            NextClicks = new() { new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.PreferencesCenter_Admin) } }
                        },
                        new NavigationInfo()
                        {
                            CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(NavigationPages.PreferencesCenter_Admin),
                            PreviousClicks = new() { new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.UserProfile_Admin) } },
                            NextClicks = new() { new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.PersonalInformations), WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.PersonalInformations_Admin), Restart = true } }
                        },
                        new NavigationInfo()
                        {
                            CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(NavigationPages.PersonalInformations_Admin),
                            PreviousClicks = new() { new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.PreferencesCenter_Admin) } }
                        }
                    });
            }
            else
            {
                // Branch used when viewing another user, also eleven steps and mirroring the self
                // branch. The admin pages come first: PersonalInformations_Admin,
                // UserProfile_Admin, PreferencesCenter_Admin. Then come UserList, the
                // Profiles_Admin modal, ClosePopover and ShowOtherUser. ShowOtherUser goes forward
                // by clicking the personal-informations nav link and waiting for UserProfile. The
                // script ends with PreferencesCenter and PersonalInformations.
                NavigationInfos.Infos.AddRange(
                    new NavigationInfo[] {
                        // Home
                        new NavigationInfo()
                        {
                            CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(NavigationPages.Home),
                            NextClicks = new(){ new(){TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.PersonalInformations) }}
                        },
                        new NavigationInfo()
                        {
                            CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(NavigationPages.PersonalInformations_Admin),
                            NextClicks = new(){ new(){TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.UserProfile_Admin)}}
                        },
                        new NavigationInfo()
                        {
                            CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(NavigationPages.UserProfile_Admin),
                            PreviousClicks = new(){ new(){TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.PersonalInformations), WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.PersonalInformations_Admin), Restart = true }},
                            NextClicks = new(){ new(){TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.PreferencesCenter_Admin) }}
                        },
                        new NavigationInfo()
                        {
                            CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(NavigationPages.PreferencesCenter_Admin),
                            PreviousClicks = new(){ new(){TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.UserProfile_Admin)}},
                            NextClicks = new(){ new(){TargetQuerySelector = "[data-tutorialnav='user-list']", WaitForElementQuerySelector = ".datagrid-header", Restart = true }}
                        },
                        new NavigationInfo()
                        {
                            CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(NavigationPages.UserList),
                            PreviousClicks = new(){
                                new(){TargetQuerySelector = "[data-tutorialnav='show-other-user']", WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.PreferencesCenter_Admin)},
                                new(){TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.PreferencesCenter_Admin), Restart = true }}
                        },
                        new NavigationInfo()
                        {
                            CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(NavigationPages.Profiles_Admin),
                            NextClicks = new(){ new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.Profiles_Admin), WaitForElementQuerySelector = ".modal-bg", Restart = true } }
                        },
                        new NavigationInfo()
                        {
                            CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(NavigationPages.ClosePopover),
                            PreviousClicks = new() { new() { TargetQuerySelector = ".close" } },
                            NextClicks = new() { new() { TargetQuerySelector = ".close" } }
                        },
                        new NavigationInfo()
                        {
                            CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(NavigationPages.ShowOtherUser),
                            PreviousClicks = new() { new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.Profiles_Admin), WaitForElementQuerySelector = ".modal-bg", Restart = true } },
                            NextClicks = new() { new() { TargetQuerySelector = "[data-tutorialnav='personal-informations']", WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.UserProfile), Restart = true } }
                        },
                        new NavigationInfo()
                        {
                            CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(NavigationPages.UserProfile),
                            PreviousClicks = new() {
                                new() { TargetQuerySelector = "[data-tutorialnav='user-list']", WaitForElementQuerySelector = ".datagrid-header", Restart = true } },
                            NextClicks = new() { new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.PreferencesCenter) } }
                        },
                        new NavigationInfo()
                        {
                            CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(NavigationPages.PreferencesCenter),
                            PreviousClicks = new() {
                                new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.UserProfile) } },
                            NextClicks = new() { new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.PersonalInformations) } }
                        },
                        new NavigationInfo()
                        {
                            CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(NavigationPages.PersonalInformations),
                            PreviousClicks = new() {
                                new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(NavigationPages.PreferencesCenter) } }
                        }
                    });
            }
            // The same instance is returned with the entries for one branch added. StartUrl is the
            // same in both cases.
            return NavigationInfos;
        }

        #endregion

        #region Rendering

        // Scoped css attribute
        private const string CssScope = "b-9cy5w1zl4h";

        /// <summary>
        /// Sequence numbers are fixed per position in this method and must stay unique and
        /// unchanged when editing, because Blazor diffs renders by them. Nested RenderFragment
        /// content continues the same numbering.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sets the document title from the localized "TitlePage" value.
            builder.OpenComponent<Microsoft.AspNetCore.Components.Web.Extensions.Head.Title>(0);
            builder.AddAttribute(1, "Value", Loc["TitlePage"].Value);
            builder.CloseComponent();
            builder.AddMarkupContent(2, "\n");
            builder.OpenElement(3, "div");
            // LoadedClass adds "loaded" once the view model has stopped loading. While loading,
            // the class list ends with a trailing space and nothing more.
            builder.AddAttribute(4, "class", "user-profile page-loading-area " + LoadedClass);
            // The scope attribute is added to every element rendered here so that scoped styles
            // match. New elements need it as well.
            builder.AddAttribute(5, CssScope);
            // Only the loader is rendered while the view model loads. Neither the detail nor the
            // form exists then, so _profileDetail stays unset.
            if (ViewModel.IsLoading)
            {
                builder.OpenComponent<Loader>(6);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "top-part");
                builder.AddAttribute(9, CssScope);
                // The detail component raises ModifyClicked into OnModifyClicked. Its instance is
                // captured into _profileDetail for ViewModel_ProfileSaved and Cancel.
                builder.OpenComponent<UserProfileDetail>(10);
                builder.AddAttribute(11, "UserProfile", ViewModel.Profile);
                builder.AddAttribute(12, "LoggedUserProfile", ViewModel.LoggedUserProfile);
                builder.AddAttribute(13, "HasSeveralAdmin", ViewModel.HasSeveralAdmin);
                builder.AddAttribute(14, "IsSelfUser", ViewModel.IsSelfUser);
                builder.AddAttribute(15, "ModifyClicked", EventCallback.Factory.Create(this, OnModifyClicked));
                builder.AddComponentReferenceCapture(16, value => _profileDetail = (UserProfileDetail)value);
                builder.CloseComponent();
                // The warning block appears only when all three hold: the logged user is Admin,
                // they are viewing their own profile, and there is not more than one admin. For
                // example, a sole admin on their own page sees it, while an admin viewing another
                // user does not.
                if (ViewModel.LoggedUserProfile == Profile.Admin.ToString() && ViewModel.IsSelfUser && !ViewModel.HasSeveralAdmin)
                {
                    builder.OpenElement(17, "div");
                    builder.AddAttribute(18, "class", "cant-remove-admin");
                    builder.AddAttribute(19, CssScope);
                    builder.OpenElement(20, "div");
                    builder.AddAttribute(21, "class", "header");
                    builder.AddAttribute(22, CssScope);
                    // Raw markup, so the scope attribute is written into the string by hand
                    // instead of through AddAttribute.
                    builder.AddMarkupContent(23, "<div class=\"material-icons\" " + CssScope + ">info</div>\n");
                    builder.OpenElement(24, "div");
                    builder.AddAttribute(25, CssScope);
                    builder.OpenElement(26, "h3");
                    builder.AddAttribute(27, CssScope);
                    // Uses the key from GetModifyProfileTitle, which depends on CurrentUser rather
                    // than on the viewed contact.
                    builder.AddContent(28, Loc[GetModifyProfileTitle()].Value);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(29, "\n");
                    builder.OpenElement(30, "div");
                    builder.AddAttribute(31, "class", "body");
                    builder.AddAttribute(32, CssScope);
                    builder.OpenElement(33, "div");
                    builder.AddAttribute(34, CssScope);
                    builder.AddContent(35, Loc["ModifyProfileText"].Value);
                    builder.CloseElement();
                    // Mobile gets a plain link to the user list. Other layouts get a secondary
                    // outline call-to-action pointing to the same URL.
                    if (MediaQueries.IsMobile)
                    {
                        builder.OpenElement(36, "a");
                        builder.AddAttribute(37, "href", PageUrls.Users);
                        builder.AddAttribute(38, CssScope);
                        builder.AddContent(39, Loc["GoToUserList"].Value);
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenComponent<CallToAction>(40);
                        builder.AddAttribute(41, "CtaStyle", (CtaStyle?)CtaStyle.Outline);
                        builder.AddAttribute(42, "CtaType", CtaType.Secondary);
                        builder.AddAttribute(43, "CtaSize", CtaSize.Medium);
                        builder.AddAttribute(44, "href", PageUrls.Users);
                        builder.AddAttribute(45, "CtaText", Loc["GoToUserList"].Value);
                        builder.CloseComponent();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                // The profile change form appears only after the modify click and disappears again
                // when ViewModel_ProfileSaved or Cancel clears the flag.
                if (_editMode)
                {
                    builder.OpenComponent<Spacer2>(46);
                    builder.AddAttribute(47, "Vertical", true);
                    builder.CloseComponent();
                    builder.AddMarkupContent(48, "\n");
                    builder.OpenElement(49, "h3");
                    builder.AddAttribute(50, CssScope);
                    builder.AddContent(51, Loc[GetModifyProfileTitle()].Value);
                    builder.CloseElement();
                    builder.AddMarkupContent(52, "\n");
                    builder.OpenComponent<Spacer3>(53);
                    builder.AddAttribute(54, "Vertical", true);
                    builder.CloseComponent();
                    // A self user on a desktop layout gets a "SelectNewProfile:" line. A self user
                    // on other layouts gets nothing here; on mobile the same text appears as the
                    // datalist placeholder at 620.
                    if (ViewModel.IsSelfUser && MediaQueries.IsDesktop)
                    {
                        builder.OpenElement(55, "div");
                        builder.AddAttribute(56, CssScope);
                        builder.AddContent(57, Loc["SelectNewProfile"].Value);
                        builder.AddContent(58, ":");
                        builder.CloseElement();
                    }
                    else if (!ViewModel.IsSelfUser)
                    {
                        builder.OpenElement(59, "div");
                        builder.AddAttribute(60, CssScope);
                        // The user's name is HTML-encoded before being formatted into the
                        // localized text, which is then rendered as raw markup. A name such as A<b
                        // becomes A&lt;b and is shown as text, not as a tag.
                        builder.AddContent(61, new MarkupString(string.Format(Loc["SelectOtherNewProfile"].Value, WebUtility.HtmlEncode(ViewModel.UserFullName))));
                        builder.CloseElement();
                    }
                    builder.OpenComponent<Spacer3>(62);
                    builder.AddAttribute(63, "Vertical", true);
                    builder.CloseComponent();
                    // The desktop and mobile forms share the same model, validator and binding.
                    // They differ in where the "section" id sits: on the input itself for desktop,
                    // on a wrapping div for mobile. Mobile also adds a placeholder and a
                    // mandatory-field note.
                    if (!MediaQueries.IsMobile)
                    {
                        builder.OpenComponent<EditForm>(64);
                        builder.AddAttribute(65, "Model", ViewModel);
                        // The EditForm creates its own EditContext from ViewModel.
                        // ReverseCascadingEditContext reports it back through ValueChanged into
                        // the EditContext property, which registers it for validation and error
                        // scrolling.
                        builder.AddAttribute(66, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                        {
                            formBuilder.OpenComponent<ReverseCascadingEditContext>(67);
                            formBuilder.AddAttribute(68, "Value", EditContext);
                            formBuilder.AddAttribute(69, "ValueChanged", EventCallback.Factory.Create<EditContext>(this, value => EditContext = value));
                            formBuilder.AddAttribute(70, "ValueExpression", (Expression<Func<EditContext>>)(() => EditContext));
                            formBuilder.CloseComponent();
                            formBuilder.AddMarkupContent(71, "\n");
                            formBuilder.OpenComponent<DataAnnotationsValidator>(72);
                            formBuilder.CloseComponent();
                            formBuilder.AddMarkupContent(73, "\n");
                            formBuilder.OpenComponent<CreateUserProfile>(74);
                            formBuilder.AddAttribute(75, "Profiles", Profiles);
                            // The id is built from the same "section" key used as scroll target
                            // and error-scroller header class.
                            formBuilder.AddAttribute(76, "id", InputHelper.CreateId("section", null));
                            formBuilder.AddAttribute(77, "Value", ViewModel.NewProfile);
                            // The Value, ValueChanged and ValueExpression triple is a two-way
                            // binding to ViewModel.NewProfile. ValueExpression identifies the
                            // field so validation messages attach to it.
                            formBuilder.AddAttribute(78, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ViewModel.NewProfile = value));
                            formBuilder.AddAttribute(79, "ValueExpression", (Expression<Func<string>>)(() => ViewModel.NewProfile));
                            formBuilder.CloseComponent();
                        }));
                        builder.CloseComponent();
                    }
                    else
                    {
                        // On mobile the id goes on this wrapper instead of the input, so scrolling
                        // and error focus target the whole block.
                        builder.OpenElement(80, "div");
                        builder.AddAttribute(81, "class", "new-profile");
                        builder.AddAttribute(82, "id", InputHelper.CreateId("section", null));
                        builder.AddAttribute(83, CssScope);
                        builder.OpenComponent<EditForm>(84);
                        builder.AddAttribute(85, "Model", ViewModel);
                        builder.AddAttribute(86, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                        {
                            formBuilder.OpenComponent<ReverseCascadingEditContext>(87);
                            formBuilder.AddAttribute(88, "Value", EditContext);
                            formBuilder.AddAttribute(89, "ValueChanged", EventCallback.Factory.Create<EditContext>(this, value => EditContext = value));
                            formBuilder.AddAttribute(90, "ValueExpression", (Expression<Func<EditContext>>)(() => EditContext));
                            formBuilder.CloseComponent();
                            formBuilder.AddMarkupContent(91, "\n");
                            formBuilder.OpenComponent<DataAnnotationsValidator>(92);
                            formBuilder.CloseComponent();
                            formBuilder.AddMarkupContent(93, "\n");
                            formBuilder.OpenComponent<CreateUserProfile>(94);
                            formBuilder.AddAttribute(95, "Profiles", Profiles);
                            // Placeholder text on mobile, in place of the label line that desktop
                            // self users see.
                            formBuilder.AddAttribute(96, "MobileDatalistPlaceholder", Loc["SelectNewProfile"].Value);
                            formBuilder.AddAttribute(97, "Value", ViewModel.NewProfile);
                            formBuilder.AddAttribute(98, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ViewModel.NewProfile = value));
                            formBuilder.AddAttribute(99, "ValueExpression", (Expression<Func<string>>)(() => ViewModel.NewProfile));
                            formBuilder.CloseComponent();
                        }));
                        builder.CloseComponent();
                        builder.CloseElement();
                        // Mandatory-field note rendered only in the mobile branch.
                        builder.OpenElement(100, "div");
                        builder.AddAttribute(101, "class", "mandatory-field centered-position");
                        builder.AddAttribute(102, CssScope);
                        builder.AddContent(103, Loc["MandatoryField"].Value);
                        builder.CloseElement();
                    }
                    builder.OpenElement(104, "div");
                    builder.AddAttribute(105, "class", "centered-position");
                    builder.AddAttribute(106, CssScope);
                    // No click handler is set here. The Id matches SaveLoadingButtonId, which
                    // pairs this button with SaveViewAsync and its loading events.
                    builder.OpenComponent<LoadingButton>(107);
                    builder.AddAttribute(108, "Text", Loc["SaveButtonText"].Value);
                    builder.AddAttribute(109, "LoadingText", Loc["SaveButtonLoadingText"].Value);
                    builder.AddAttribute(110, "Id", SaveLoadingButtonId);
                    builder.CloseComponent();
                    builder.AddMarkupContent(111, "\n");
                    builder.OpenComponent<CallToAction>(112);
                    builder.AddAttribute(113, "CtaStyle", (CtaStyle?)CtaStyle.Outline);
                    builder.AddAttribute(114, "CtaType", CtaType.Secondary);
                    builder.AddAttribute(115, "CtaSize", CtaSize.Medium);
                    builder.AddAttribute(116, "CtaText", Loc["ResetButtonText"].Value);
                    // Resets the form through Cancel, which discards view-model changes and leaves
                    // edit mode.
                    builder.AddAttribute(117, "OnClick", EventCallback.Factory.Create(this, Cancel));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
            }
            // Closes the root page div opened at 474.
            builder.CloseElement();
        }

        #endregion
    }
}
