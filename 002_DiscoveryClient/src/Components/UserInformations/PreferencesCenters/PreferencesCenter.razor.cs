/*
 * Renders a preferences page for one contact: subscription categories shown as groups, save and
 * reset actions, and a link to a privacy policy. Data and state live in the view model, and the
 * component forwards the view model's save events through its own SaveStart and SaveEnd events.
 * The class attribute ties these events to the save loading button, so a click runs SaveViewAsync,
 * which shows a success modal when the save reports true. Initialization builds the saved and
 * unsaved modal options, passes ContactId to the view model and registers the breadcrumb. After
 * the first render, a guided tutorial starts on non-mobile screens, and its steps and click routes
 * depend on whether the shown contact is the signed-in user. The render tree is built by hand,
 * groups are ordered by a custom comparer, and the delivery notification group is hidden unless
 * the configured batch set is None.
 */
using Blazored.LocalStorage;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Buttons;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Components.Tutorials;
using Discovery.Client.Shared;
using Discovery.ViewModels.ViewModel;
using Privivan.Blazor.Components.CallToAction;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using SubscriptionsDtos;
using ZalnoMex.Blazor.MVVM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Discovery.BusinessLogic.Helper.DeliveryHelper;
using HeadTitle = Microsoft.AspNetCore.Components.Web.Extensions.Head.Title;

namespace Discovery.Client.Components.UserInformations.PreferencesCenters
{
    /// <summary>
    /// Binds the loading button identified by SaveLoadingButtonId to SaveViewAsync and to the
    /// SaveStart and SaveEnd events. The member names are passed with nameof, so a rename stays in
    /// step, but the id must match the Id given to the LoadingButton in BuildRenderTree.
    /// </summary>
    [LoadingButtonEvents(SaveLoadingButtonId, nameof(SaveViewAsync), nameof(SaveStart), nameof(SaveEnd))]
    public class PreferencesCenter : ViewBase<IPreferencesCenterViewModel, PreferencesCenterNodeModel>, IWithBreadcrumbPage
    {
        /// <summary>
        /// Used both by the class attribute and as the LoadingButton's Id attribute in
        /// BuildRenderTree. The two uses must stay equal or the button is not tied to
        /// SaveViewAsync.
        /// </summary>
        public const string SaveLoadingButtonId = "D1D9BE25-9B67-467F-93D4-12E65BF1F5EC";
        /// <summary>
        /// Added as a valueless attribute to each plain HTML element this component renders (the
        /// outer div, the mobile anchor and the button wrapper). Components such as CallToAction do
        /// not receive it.
        /// </summary>
        private const string CssScope = "b-8xv3gwo3x4";
        /// <summary>
        /// Opened in a new tab, either by the plain anchor on mobile or by the CallToAction link
        /// elsewhere.
        /// </summary>
        private const string ConfidentialityPolicyUrl = "https://www.privacy-vendor.example/politique-de-confidentialite";

        [Inject] private IStringLocalizer<PreferencesCenter> Loc { get; set; } = null!;
        [Inject] public IUserService UserService { get; set; } = null!;
        [Inject] public INavigationService NavigationService { get; set; } = null!;
        [Inject] public IModalService ModalService { get; set; } = null!;
        [Inject] public IConfiguration Configuration { get; set; } = null!;
        [Inject] private IStringLocalizer<TutorialText> TutorialLoc { get; set; } = null!;
        /// <summary>
        /// Drives the guided tour in RunTutorial. The static helpers below build its step names and
        /// click routes.
        /// </summary>
        [Inject] private TutorialManager Tutorials { get; set; } = null!;
        [Inject] private ILocalStorageService LocalStorageService{ get; set; } = null!;

        /// <summary>
        /// Rendered as the body of the success modal after a save. Its options are null-forgiven
        /// here and only assigned in OnInitialized, so SaveViewAsync relies on initialization
        /// having run.
        /// </summary>
        [Parameter] public RenderFragment<IModalOptions>? SavedModalContent { get; set; }
        public IModalOptions SavedModalOptions { get; private set; } = null!;
        /// <summary>
        /// Not rendered by this component. OnInitialized hands it to the view model together with
        /// the warning options built there.
        /// </summary>
        [Parameter] public RenderFragment<IModalOptions>? UnsavedModalContent { get; set; }

        private int _contactId;
        /// <summary>
        /// The setter stores whatever UserService.SelectedContactId maps the bound value to, so the
        /// getter can return a different id than the one passed in. This component copies it to the
        /// view model only in OnInitialized.
        /// </summary>
        [Parameter]
        public int ContactId 
        { 
            get => _contactId;
            set => _contactId = UserService.SelectedContactId(value);
        }

        /// <summary>
        /// Yields "loaded" whenever IsLoading is not true, and an empty string while loading.
        /// </summary>
        private string LoadedClass => ViewModel.IsLoading != true ? "loaded" : string.Empty;
        private bool? _canShowNotification;
        /// <summary>
        /// Computed on first read and cached in the nullable field, so the configuration is read at
        /// most once per component instance. It is true only when the batch set from configuration
        /// is None.
        /// </summary>
        private bool CanShowNotification => _canShowNotification ??= GetBatchNumber(this.Configuration) == BatchSets.None;

        /// <summary>
        /// Raised by forwarding the view model's own SaveStart and SaveEnd. The class attribute
        /// names them as the loading button's start and end events.
        /// </summary>
        public event Action? SaveStart;
        public event Action? SaveEnd;
        public async Task SaveViewAsync()
        {
            // The comparison with true means any other result shows no modal here.
            if(await ViewModel.SaveAsync() == true)
            {
                await ModalService.ShowModal(SavedModalContent, SavedModalOptions);
            }
        }

        protected override void OnInitialized()
        {
            // Registers the component with the loading button manager before the base
            // initialization. It is paired with DisposeComponent in DisposeManagedResources.
            LoadingButtonManager.SetupComponent(this);
            base.OnInitialized();

            // Forwards the view model's save notifications, so listeners of this component's
            // events also see saves started inside the view model.
            this.ViewModel.SaveStart += ViewModel_SaveStart;
            this.ViewModel.SaveEnd += ViewModel_SaveEnd;
            // Success modal: the close button is built with false and no further buttons are
            // added.
            SavedModalOptions = new ModalOptions(BusinessLogic.Enumerations.ModalType.Success, Loc["SaveOkTitle"], new ModalCloseButton(false), Array.Empty<IModalButton>());
            // Warning modal for leaving with unsaved changes. The exit button yields true through
            // BoolResult(true) and the stay button yields false, so a caller gets true only when
            // the user chooses to leave.
            this.ViewModel.UnsavedModalOptions = new ModalOptions(BusinessLogic.Enumerations.ModalType.Warning, Loc["UnsaveTitle"], new ModalCloseButton(true),
                new ModalButton(Loc["UnsaveExitButtonText"], true, ModalButton.BoolResult(true), "btn-2 cta-2"),
                new ModalButton(Loc["UnsaveStayButtonText"], true, ModalButton.BoolResult(false), "btn-2 cta"));
            this.ViewModel.UnsavedModalContent = UnsavedModalContent;
            // At this point ContactId already holds the value mapped by the setter, not the raw
            // parameter.
            this.ViewModel.ContactId = ContactId;
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // SetupBreadcrumb is reached through the IWithBreadcrumbPage type, since the class
            // declares no member of that name. It reads Url, Title and AllowedAncestorUrls below.
            await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Runs only on the first render, so the page's elements exist before the tour looks
            // them up by selector.
            if(firstRender == true)
            {
                await RunTutorial();
            }
        }

        protected override void DisposeManagedResources()
        {
            // Undoes only the SetupComponent registration made in OnInitialized.
            LoadingButtonManager.DisposeComponent(this);
        }

        /// <summary>
        /// Example: with batch set None every category is shown; with any other batch set, only the
        /// DeliveryNotification category is hidden.
        /// </summary>
        private bool ShowGroup(SubscriptionCategory category) => CanShowNotification || category != SubscriptionCategory.DeliveryNotification;

        /// <summary>
        /// Null-conditional invocation, so a save with no subscribers does nothing.
        /// </summary>
        private void ViewModel_SaveEnd() => this.SaveEnd?.Invoke();
        private void ViewModel_SaveStart() => this.SaveStart?.Invoke();

        /// <summary>
        /// Breadcrumb URL, wrapped in an already completed task to fit the interface.
        /// </summary>
        public Task<string> Url { get => Task.FromResult(PageUrls.PreferencesCenter); }
        public Task<string> Title { get => WaitForUserInformationBreadcrumb(); }
        /// <summary>
        /// An iterator that yields exactly one ancestor, the personal information page for
        /// ContactId. ContactId is read when the sequence is enumerated, not when the property is
        /// read.
        /// </summary>
        public IEnumerable<string>? AllowedAncestorUrls
        {
            get
            {
                yield return PersonalInformationViewModel.ViewUrl(ContactId);
            }
        }
        /// <summary>
        /// Completes at once with the localized DefaultBreadcrumbTitle text.
        /// </summary>
        private async Task<string> WaitForUserInformationBreadcrumb() => await Task.FromResult(this.Loc["DefaultBreadcrumbTitle"].Value);

        private async Task RunTutorial()
        {
            if (MediaQueries.IsMobile == true)
            {
                //Pas pris en charge sur un téléphone
                return;
            }
            // Passes the step list and navigation routes built by the two static helpers, so both
            // follow the same own-account or other-contact branch.
            await this.Tutorials.StartTutorial(GetTutorialOptions(this.Tutorials, this.UserService, this.TutorialLoc), GetTutorialNavigationInfos(this.UserService), 0,this.LocalStorageService, this.Configuration, false);
        }
        /// <summary>
        /// Chooses tutorial step names for the signed-in user's profile. Both branches start with
        /// Welcome, LeftMenu and Header and contain the same names in a different order. For one's
        /// own account, PreferencesCenter, Profiles and PersonalInformations come before the admin
        /// variants. When another contact is shown, the _Admin variants of those three pages come
        /// first and the plain ones last. This order mirrors the two branches of
        /// GetTutorialNavigationInfos, which test the same condition.
        /// </summary>
        public static TutorialOptions GetTutorialOptions(TutorialManager tutorialManager, IUserService userService, IStringLocalizer<Tutorials.TutorialText> loc)
        {
            if (userService.CurrentUser.ContactId == userService.AuthentifiedUser.ContactId)
            {
                return tutorialManager.GetTutorial(userService.AuthentifiedUser.Profile, loc,
                        "Welcome", "LeftMenu", "Header", "PreferencesCenter", "Profiles", "PersonalInformations", "UserList", "UserList_Admin", "PersonalInformations_Admin", "PreferencesCenter_Admin", "Profiles_Admin");
            }
            else
            {
                return tutorialManager.GetTutorial(userService.AuthentifiedUser.Profile, loc,
                        "Welcome", "LeftMenu", "Header", "PreferencesCenter_Admin", "Profiles_Admin", "PersonalInformations_Admin", "UserList", "UserList_Admin", "PersonalInformations", "PreferencesCenter", "Profiles");
            }
        }
        /// <summary>
        /// Builds the click routes between tutorial steps. Each entry names a step element by its
        /// data attribute and the clicks that move to the next or previous step. Clicks that change
        /// page or open a modal carry a WaitForElementQuerySelector and Restart set to true. Each
        /// branch adds eleven entries.
        /// </summary>
        public static NavigationInfos GetTutorialNavigationInfos(IUserService userService)
        {
            // The start URL is the preferences center page in both branches.
            NavigationInfos navigationInfos = new() { StartUrl = PageUrls.PreferencesCenter };
            if (userService.CurrentUser.ContactId == userService.AuthentifiedUser.ContactId)
            {
                // Own-account route: the user's own menu pages, then the user list, a user popup
                // and the jump to another user, ending on that user's pages (the steps suffixed
                // 2).
                navigationInfos.Infos.AddRange(new NavigationInfo[]
                {
                    // Left menu
                    new()
                    {
                        // The first step has only a forward click, from the homepage entry to the
                        // own preferences center menu item.
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(TutorialSteps.LeftMenuHomepage),
                        NextClicks = new()
                        {
                            new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuPreferencesCenter) },
                        }
                    },

                    // Preferences center
                    new()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(TutorialSteps.LeftMenuPreferencesCenter),
                        NextClicks = new()
                        {
                            new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuProfiles) },
                        }
                    },

                    // Profiles
                    new()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(TutorialSteps.LeftMenuProfiles),
                        PreviousClicks = new()
                        {
                            new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuPreferencesCenter) },
                        },
                        NextClicks = new()
                        {
                            new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuPersonalInformations) },
                        }
                    },

                    // Personal informations
                    new()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(TutorialSteps.LeftMenuPersonalInformations),
                        PreviousClicks = new()
                        {
                            new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuProfiles) },
                        },
                        NextClicks = new()
                        {
                            // Left menu > user list
                            new() { TargetQuerySelector = "[data-tutorialnav='user-list']", WaitForElementQuerySelector=".datagrid-header", Restart=true },
                        }
                    },

                    // User list
                    new()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(TutorialSteps.LeftMenuUserList),
                        PreviousClicks = new()
                        {
                            // Left menu > personal informations
                            new() { TargetQuerySelector = "[data-tutorialnav='personal-informations']", WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuPersonalInformations) },
                            new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuPersonalInformations), Restart = true },
                        }
                    },

                    // User list > user
                    new()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(TutorialSteps.UserListUser),
                        NextClicks = new()
                        {
                            new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.UserListUser), WaitForElementQuerySelector = ".modal-bg", Restart=true },
                        }
                    },

                    // User list > user popup
                    new()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(TutorialSteps.UserListUserModal),
                        PreviousClicks = new()
                        {
                            new() { TargetQuerySelector = ".close" },
                        },
                        NextClicks = new()
                        {
                            new() { TargetQuerySelector = ".close" },
                        }
                    },

                    // User list > show another user
                    new()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(TutorialSteps.UserListShowOtherUser),
                        PreviousClicks = new()
                        {
                            new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.UserListUser), WaitForElementQuerySelector = ".modal-bg", Restart=true },
                        },
                        NextClicks = new()
                        {
                            new() { TargetQuerySelector = "[data-tutorialnav='show-other-user']", WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuPersonalInformations2), Restart=true },
                        }
                    },

                    // Personal informations of another user
                    new()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(TutorialSteps.LeftMenuPersonalInformations2),
                        PreviousClicks = new()
                        {
                            new() { TargetQuerySelector = "[data-tutorialnav='user-list']", WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.UserListShowOtherUser), Restart=true },
                        },
                        NextClicks = new()
                        {
                            new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuPreferencesCenter2) },
                        }
                    },

                    // Preferences center of another user
                    new()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(TutorialSteps.LeftMenuPreferencesCenter2),
                        PreviousClicks = new()
                        {
                            new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuPersonalInformations2) },
                        },
                        NextClicks = new()
                        {
                            new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuProfiles), WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuProfiles2), Restart=true },
                        }
                    },

                    // Profiles of another user
                    new()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(TutorialSteps.LeftMenuProfiles2),
                        PreviousClicks = new()
                        {
                            new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuPreferencesCenter2) },
                        }
                    },
                });
            }
            else
            {
                // Route when another contact is shown, in the opposite order: that contact's pages
                // first (suffix 2), then the user list and popup, then the signed-in user's
                // personal information, preferences center and profiles. Going back from the user
                // list clicks show-other-user and waits for the other contact's personal
                // information step.
                navigationInfos.Infos.AddRange(new NavigationInfo[]
                {
                    // Left menu
                    new()
                    {
                        // From the homepage step, the forward click goes straight to the other
                        // contact's preferences center item (LeftMenuPreferencesCenter2).
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(TutorialSteps.LeftMenuHomepage),
                        NextClicks = new()
                        {
                            new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuPreferencesCenter2) },
                        }
                    },

                    // Preferences center of another user
                    new()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(TutorialSteps.LeftMenuPreferencesCenter2),
                        NextClicks = new()
                        {
                            new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuProfiles), WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuProfiles2), Restart=true },
                        }
                    },

                    // Profiles of another user
                    new()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(TutorialSteps.LeftMenuProfiles2),
                        PreviousClicks = new()
                        {
                            new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuPreferencesCenter2) },
                        },
                        NextClicks = new()
                        {
                            new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuPersonalInformations2) },
                        }
                    },

                    // Personal informations of another user
                    new()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(TutorialSteps.LeftMenuPersonalInformations2),
                        PreviousClicks = new()
                        {
                            new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuProfiles), WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuProfiles2), Restart=true },
                        },
                        NextClicks = new()
                        {
                            // Left menu > user list
                            new() { TargetQuerySelector = "[data-tutorialnav='user-list']", WaitForElementQuerySelector=".datagrid-header", Restart=true },
                        }
                    },

                    // User list
                    new()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(TutorialSteps.LeftMenuUserList),
                        PreviousClicks = new()
                        {
                            // Back to the other user
                            new() { TargetQuerySelector = "[data-tutorialnav='show-other-user']", WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuPersonalInformations2) },
                            new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuPersonalInformations2), Restart = true },
                        }
                    },

                    // User list > user
                    new()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(TutorialSteps.UserListUser),
                        NextClicks = new()
                        {
                            new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.UserListUser), WaitForElementQuerySelector = ".modal-bg", Restart=true },
                        }
                    },

                    // User list > user popup
                    new()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(TutorialSteps.UserListUserModal),
                        PreviousClicks = new()
                        {
                            new() { TargetQuerySelector = ".close" },
                        },
                        NextClicks = new()
                        {
                            new() { TargetQuerySelector = ".close" },
                        }
                    },

                    // User list > show another user
                    new()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(TutorialSteps.UserListShowOtherUser),
                        PreviousClicks = new()
                        {
                            new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.UserListUser), WaitForElementQuerySelector = ".modal-bg", Restart=true },
                        },
                        NextClicks = new()
                        {
                            // Left menu > personal informations
                            new() { TargetQuerySelector = "[data-tutorialnav='personal-informations']", WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuPersonalInformations), Restart=true },
                        }
                    },

                    // Personal informations
                    new()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(TutorialSteps.LeftMenuPersonalInformations),
                        PreviousClicks = new()
                        {
                            // Left menu > user list
                            new() { TargetQuerySelector = "[data-tutorialnav='user-list']", WaitForElementQuerySelector=".datagrid-header", Restart=true },
                        },
                        NextClicks = new()
                        {
                            new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuPreferencesCenter) },
                        }
                    },

                    // Preferences center
                    new()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(TutorialSteps.LeftMenuPreferencesCenter),
                        PreviousClicks = new()
                        {
                            new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuPersonalInformations) },
                        },
                        NextClicks = new()
                        {
                            new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuProfiles) },
                        }
                    },

                    // Profiles
                    new()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(TutorialSteps.LeftMenuProfiles),
                        PreviousClicks = new()
                        {
                            new() { TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(TutorialSteps.LeftMenuPreferencesCenter) },
                        }
                    },
                });
            }
            // Returned with StartUrl and all entries of the chosen branch filled in.
            return navigationInfos;
        }

        /// <summary>
        /// Hand-written render tree. Sequence numbers are fixed literals that the diffing uses to
        /// match frames between renders, so each must stay constant and unique. RenderFormContent
        /// and RenderGroups use 10 to 15, which fall between 9 and 16 here, and new frames must
        /// avoid that range.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<HeadTitle>(0);
            // The localized string is cast to string so the Value attribute gets plain text.
            builder.AddAttribute(1, "Value", (string)Loc["TitlePage"]);
            builder.CloseComponent();
            builder.AddMarkupContent(2, "\n");
            builder.OpenElement(3, "div");
            // Example: while loading the class is "preferences-center page-loading-area " with a
            // trailing space; once loaded it ends with "loaded".
            builder.AddAttribute(4, "class", "preferences-center page-loading-area " + LoadedClass);
            builder.AddAttribute(5, CssScope);
            // While loading, only the Loader is rendered. The form, links and buttons appear once
            // IsLoading turns false.
            if (ViewModel.IsLoading)
            {
                builder.OpenComponent<Loader>(6);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<EditForm>(7);
                builder.AddAttribute(8, "Model", (object)ViewModel);
                // The EditContext argument is ignored and the fragment always renders
                // RenderFormContent.
                builder.AddAttribute(9, "ChildContent", (RenderFragment<EditContext>)(context => RenderFormContent));
                builder.CloseComponent();
                builder.AddMarkupContent(16, "\n        ");
                builder.OpenComponent<Spacer4>(17);
                builder.AddAttribute(18, "Vertical", true);
                builder.CloseComponent();
                // In read-only mode the privacy link, save and reset are left out, and only the
                // form and one spacer remain.
                if (!ViewModel.Readonly)
                {
                    // On mobile a plain anchor carries the scoped attribute. On larger screens a
                    // CallToAction link is used, with the same URL and the same new-tab target.
                    if (MediaQueries.IsMobile)
                    {
                        builder.OpenElement(19, "a");
                        builder.AddAttribute(20, "href", ConfidentialityPolicyUrl);
                        builder.AddAttribute(21, "class", "link centered-position");
                        builder.AddAttribute(22, "target", "_blank");
                        builder.AddAttribute(23, CssScope);
                        builder.AddContent(24, (string)Loc["ConfidentialityPolicy"]);
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenComponent<CallToAction>(25);
                        builder.AddAttribute(26, "CtaStyle", (CtaStyle?)CtaStyle.Link);
                        builder.AddAttribute(27, "CtaType", CtaType.Secondary);
                        builder.AddAttribute(28, "CtaSize", CtaSize.Medium);
                        builder.AddAttribute(29, "href", ConfidentialityPolicyUrl);
                        builder.AddAttribute(30, "target", "_blank");
                        builder.AddAttribute(31, "CtaText", (string)Loc["ConfidentialityPolicy"]);
                        builder.CloseComponent();
                    }
                    builder.OpenComponent<Spacer4>(32);
                    builder.AddAttribute(33, "Vertical", true);
                    builder.CloseComponent();
                    builder.AddMarkupContent(34, "\n            ");
                    builder.OpenElement(35, "div");
                    builder.AddAttribute(36, "class", "centered-position");
                    builder.AddAttribute(37, CssScope);
                    builder.OpenComponent<LoadingButton>(38);
                    // Disabled whenever CanSave returns false. The reset action below uses the
                    // same test, so both enable together.
                    builder.AddAttribute(39, "disabled", !ViewModel.CanSave());
                    builder.AddAttribute(40, "Text", (string)Loc["SaveButtonText"]);
                    builder.AddAttribute(41, "LoadingText", (string)Loc["SaveButtonLoadingText"]);
                    // Must equal the id in the class attribute for the click to run SaveViewAsync.
                    builder.AddAttribute(42, "Id", SaveLoadingButtonId);
                    builder.CloseComponent();
                    builder.AddMarkupContent(43, "\n                ");
                    builder.OpenComponent<CallToAction>(44);
                    builder.AddAttribute(45, "CtaStyle", (CtaStyle?)CtaStyle.Link);
                    builder.AddAttribute(46, "CtaType", CtaType.Secondary);
                    builder.AddAttribute(47, "CtaSize", CtaSize.Medium);
                    builder.AddAttribute(48, "CtaText", (string)Loc["ResetButtonText"]);
                    // Created with this as receiver, so the component rerenders after
                    // DiscardChangeAsync completes and the reverted values show.
                    builder.AddAttribute(49, "OnClick", EventCallback.Factory.Create(this, async () => await ViewModel.DiscardChangeAsync()));
                    builder.AddAttribute(50, "disabled", !ViewModel.CanSave());
                    builder.AddAttribute(51, "class", "reset-preferences-center");
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.AddMarkupContent(52, "\n            ");
                    builder.OpenComponent<Spacer2>(53);
                    builder.AddAttribute(54, "Vertical", true);
                    builder.CloseComponent();
                }
            }
            // Closes the div opened at the top, shared by the loading and loaded branches.
            builder.CloseElement();
        }

        /// <summary>
        /// Wraps the groups in ParentViewModel, passing the view model cast to
        /// IViewModel&lt;object&gt; as its value.
        /// </summary>
        private void RenderFormContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ParentViewModel>(10);
            builder.AddAttribute(11, "Value", (IViewModel<object>)ViewModel);
            builder.AddAttribute(12, "ChildContent", (RenderFragment)RenderGroups);
            builder.CloseComponent();
        }

        private void RenderGroups(RenderTreeBuilder builder)
        {
            // The view model is enumerated as its node models, sorted by category with the custom
            // comparer, then grouped. GroupBy keeps the order in which keys first appear, so the
            // comparer decides group order. Example: categories B, A, B with A sorted first give
            // groups A, then B.
            var groups = ((IEnumerable<PreferencesCenterNodeModel>)ViewModel)
                .OrderBy(o => o.Category, new PreferencesCenterGroupComparer())
                .GroupBy(g => g.Category);
            // Sequence numbers 13 to 15 repeat on each loop pass, which the render tree builder
            // allows for frames emitted in a loop.
            foreach (var group in groups)
            {
                if (ShowGroup(group.Key))
                {
                    // Only the category key and the Readonly flag are passed. The group's nodes
                    // are not handed over here.
                    builder.OpenComponent<PreferencesCenterGroup>(13);
                    builder.AddAttribute(14, "GroupKey", group.Key);
                    builder.AddAttribute(15, "Readonly", ViewModel.Readonly);
                    builder.CloseComponent();
                }
            }
        }
    }
}
