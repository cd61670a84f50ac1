/*
 * Blazor code-behind for the page that edits a contact's personal information. When the page is
 * editable, OnInitialized registers it with the loading-button manager and relays the view model's
 * save events to the save button's start and end events; DisposeManagedResources undoes that
 * registration. SaveViewAsync first validates the contact, company-address and delivery-address
 * sub-forms and reports any field errors; only when all three pass does it save through the view
 * model. The page also supplies breadcrumb data, and on the first desktop render it starts a
 * tutorial whose step order and click script depend on whether the contact shown is the signed-in
 * user.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Buttons;
using Discovery.Client.Components.Errors;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Tutorials;
using Discovery.Client.Shared;
using Discovery.ViewModels.Forms;
using Discovery.ViewModels.ViewModel;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Discovery.Client.Components.UserInformations.PersonalInformations
{
    [LoadingButtonEvents(SaveLoadingButtonId, nameof(SaveViewAsync), nameof(LoadingButtonStart), nameof(LoadingButtonEnd))]
    public partial class PersonalInformation : ViewBase<IPersonalInformationViewModel, PersonalInformationModel>, IWithBreadcrumbPage
    {
        /// <summary>
        /// Passed to the LoadingButtonEvents attribute above, which ties this id to SaveViewAsync
        /// and to the LoadingButtonStart and LoadingButtonEnd events.
        /// </summary>
        public const string SaveLoadingButtonId = "F654A5AA-73C4-4874-899E-3B734E0FA159";
        /// <summary>
        /// Resource key of the message shown when exactly one field is in error.
        /// </summary>
        public const string SingleFieldInError = nameof(SingleFieldInError);
        /// <summary>
        /// Breadcrumb URL: a task that is already complete and wraps a constant page address.
        /// </summary>
        public Task<string> Url => Task.FromResult(PageUrls.PersonalInformationsInfos);
        /// <summary>
        /// Each read starts a new WaitForUserInformationBreadcrumb call, so the title depends on
        /// the parent page's user-name task at the time it is read.
        /// </summary>
        public Task<string> Title => WaitForUserInformationBreadcrumb();
        /// <summary>
        /// This is an iterator, so ContactId is read when the sequence is enumerated, not when the
        /// property is read. The contact's own view URL is yielded first, then the home page.
        /// </summary>
        public IEnumerable<string> AllowedAncestorUrls
        {
            get
            {
                yield return ViewModels.ViewModel.PersonalInformationViewModel.ViewUrl(this.ContactId);
                yield return PageUrls.Home;
            }
        }
        /// <summary>
        /// Raised by SaveViewAsync itself and relayed from the view model's SaveStart and SaveEnd
        /// events. Handlers are only attached when the page is not read-only.
        /// </summary>
        public event Action LoadingButtonStart;
        public event Action LoadingButtonEnd;
        [Inject]
        private IErrorsService ErrorsService { get; set; }
        [Inject]
        private IModalService ModalService { get; set; }
        [Inject]
        private IStringLocalizer<PersonalInformation> Loc { get; set; }
        [Inject]
        private IJSRuntime JSRuntime { get; set; }
        [Inject]
        private IAuthenticationService AuthenticationService { get; set; }
        [Inject]
        private IStringLocalizer<CompanyName> CompanyNameLoc { get; set; }
        [Inject]
        private IStringLocalizer<Discovery.Client.Pages.UserInformations> UserInformationsLoc { get; set; }
        /// <summary>
        /// UserService is used by the ContactId setter. Blazor fills injected properties before it
        /// assigns parameters, so the setter can rely on it.
        /// </summary>
        [Inject]
        public INavigationService NavigationService { get; set; }
        [Inject]
        public IUserService UserService { get; set; }
        [Inject]
        private IStringLocalizer<TutorialText> TutorialLoc { get; set; }
        [Inject]
        private TutorialManager Tutorials { get; set; }
        [Inject]
        private Blazored.LocalStorage.ILocalStorageService LocalStorageService { get; set; }
        [Inject]
        private Microsoft.Extensions.Configuration.IConfiguration Configuration { get; set; }
        [Parameter] 
        public RenderFragment<IModalOptions> UpdateCompanyName { get; set; }
        [Parameter] 
        public RenderFragment<IModalOptions> UnsavedModalContent { get; set; }
        public IModalOptions UnsavedModalOptions { get; private set; }
        [Parameter] 
        public RenderFragment<IModalOptions> SavedModalContent { get; set; }
        /// <summary>
        /// Built once in OnInitialized and reused for every success modal that SaveViewAsync shows.
        /// </summary>
        public IModalOptions SavedModalOptions { get; private set; }
        /// <summary>
        /// Supplied by an ancestor component. SaveViewAsync uses it to move focus to an input in
        /// error after validation fails.
        /// </summary>
        [CascadingParameter]
        private ErrorScrollerHandle ErrorScrollerHandle { get; set; }
        /// <summary>
        /// The parent page whose GetCurrentUserNameTask supplies the breadcrumb title.
        /// </summary>
        [CascadingParameter]
        private Discovery.Client.Pages.UserInformations UserInformationsPage { get; set; }
        private int _contactId;
        /// <summary>
        /// The incoming value is not stored as given. It is first passed through
        /// UserService.SelectedContactId, and the result is what the getter and OnInitialized see.
        /// </summary>
        [Parameter] public int ContactId
        {
            get => _contactId;
            set => _contactId = UserService.SelectedContactId(value);
        }
        /// <summary>
        /// Child component references used by the handlers below. Nothing in this code assigns
        /// them, so they must be set by the rendered markup before those handlers run.
        /// </summary>
        private SecurityAndConnexion _securityAndConnexion;
        private NavMenuMobile _contactInformationNavMenuMobile;
        private NavMenuMobile _securityAndConnexionNavMenuMobile;
        private NavMenuMobile _updateEmailNavMenuMobile;
        private NavMenuMobile _updatePasswordNavMenuMobile;
        private NavMenuMobile _updateMobilePhoneNavMenuMobile;
        private NavMenuMobile _companyAddressNavMenuMobile;
        private NavMenuMobile _deliveryAddressNavMenuMobile;
        private NavMenuMobile _updateCompanyNameNavMenuMobile;

        /// <summary>
        /// LoadedClass and HiddenClass are opposites. While the view model or any child is loading,
        /// the result is "hidden" and no "loaded"; once loading ends, it is "loaded" and the hidden
        /// class is empty.
        /// </summary>
        private string LoadedClass => !ViewModel.IsSelfOrChildrenLoading ? "loaded" : string.Empty;
        /// <summary>
        /// Adds the "readonly" class only when the view model is read-only.
        /// </summary>
        private string ReadonlyClass => ViewModel.Readonly ? "readonly" : string.Empty;
        private string HiddenClass => ViewModel.IsSelfOrChildrenLoading ? "hidden" : string.Empty;

        #region Mobile
        /// <summary>
        /// These three handlers open the menu held in the matching reference field. They do not
        /// check MediaQueries themselves.
        /// </summary>
        private void OnUpdateEmail()
        {
            _updateEmailNavMenuMobile.OpenMenu();
        }

        private void OnUpdateMobilePhone()
        {
            _updateMobilePhoneNavMenuMobile.OpenMenu();
        }

        private void OnUpdatePassword()
        {
            _updatePasswordNavMenuMobile.OpenMenu();
        }

        /// <summary>
        /// Setting IsCollapsed to false expands the matching mobile section. None of these handlers
        /// collapses a section again.
        /// </summary>
        private void NavMenuMobile_ShowContactInformation()
        {
            _contactInformationNavMenuMobile.IsCollapsed = false;
        }
        private void NavMenuMobile_ShowSecurityAndConnexion()
        {
            _securityAndConnexionNavMenuMobile.IsCollapsed = false;
        }
        private void NavMenuMobile_ShowCompanyAddress()
        {
            _companyAddressNavMenuMobile.IsCollapsed = false;
        }
        private void NavMenuMobile_ShowDeliveryAddress()
        {
            _deliveryAddressNavMenuMobile.IsCollapsed = false;
        }
        #endregion

        /// <summary>
        /// Runs before the first render. It prepares the loading button and the modal options that
        /// the view model and SaveViewAsync use later.
        /// </summary>
        protected override void OnInitialized()
        {
            // The id is copied before base initialization, so the view model already holds it when
            // that base code runs.
            this.ViewModel.ContactId = this.ContactId;
            // Read-only pages get no loading-button registration and no save-event relay.
            // DisposeManagedResources applies the same check when it unregisters.
            if (!ViewModel.Readonly)
            {
                LoadingButtonManager.SetupComponent(this);
                ViewModel.SaveStart += ViewModel_SaveStart;
                ViewModel.SaveEnd += ViewModel_SaveEnd;
            }
            base.OnInitialized();

            // The success modal's options use the localized "SaveOkTitle" and a close button
            // configured with false.
            SavedModalOptions = new ModalOptions(ModalType.Success, Loc["SaveOkTitle"], new ModalCloseButton(false));
            // The unsaved-changes warning has two buttons. The exit button returns true and the
            // stay button returns false. These options, together with the content fragment, are
            // handed to the view model rather than kept on this component.
            ViewModel.UnsavedModalOptions = new ModalOptions(ModalType.Warning, Loc["UnsaveTitle"], new ModalCloseButton(true),
                new ModalButton(Loc["UnsaveExitButtonText"], true, ModalButton.BoolResult(true), "btn-2 cta-2"),
                new ModalButton(Loc["UnsaveStayButtonText"], true, ModalButton.BoolResult(false), "btn-2 cta"));
            ViewModel.UnsavedModalContent = UnsavedModalContent;
        }

        /// <summary>
        /// Base initialization is awaited first, then the breadcrumb is set up.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // The cast makes the call go through the IWithBreadcrumbPage interface type.
            await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
        }

        /// <summary>
        /// The tutorial is started only after the first render completes, once the elements it
        /// targets have been rendered. Later renders do not restart it.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                await RunTutorial();
            }
        }

        /// <summary>
        /// On mobile this opens the slide-in menu. On desktop it shows a modal built from the
        /// UpdateCompanyName fragment.
        /// </summary>
        private void OnUpdateCompanyName()
        {
            if (MediaQueries.IsMobile)
            {
                _updateCompanyNameNavMenuMobile.OpenMenu();
            } else
            {
                string title = CompanyNameLoc["Title"];
                string ctaText = CompanyNameLoc["ValidButtonText"];
                string loadingText = CompanyNameLoc["ValidButtonLoadingText"];
                // The validate button returns true when clicked and is hidden before the modal is
                // shown, so the modal opens without it visible.
                ModalLoadingButton validButton = new ModalLoadingButton("7B1EA4EC-C08E-4A1F-B9B8-B9D4AD68AA18", ctaText, loadingText, false, false, ModalButton.BoolResult(true), null);
                validButton.Hide();
                // ShowModal is not awaited here, so this handler returns without waiting for the
                // modal to close.
                ModalService.ShowModal(UpdateCompanyName, new ModalOptions(ModalType.Default, title, new ModalCloseButton(true), validButton)
                {
                    CssClass = "content-bottom-border"
                });
            }
        }

        /// <summary>
        /// Starts the loading button, validates the three sub-forms in turn and adds up their field
        /// errors. It saves only when the total is zero. Example: the contact form fails with 2
        /// errors and the delivery address fails with 1, giving a total of 3 and the generic
        /// "ErrorsDetectedErrorMessageText"; if only the company address fails with a single error,
        /// the total is 1 and that error's own message is shown.
        /// </summary>
        public async Task SaveViewAsync()
        {
            int totalErrorCount = 0;
            string lastMessage = null;
            LoadingButtonStart?.Invoke();
            // Every sub-form is validated even after an earlier one fails, so errors from all
            // forms are counted together.
            if (!await ((IWithFormViewModel)ViewModel.ContactInformationsViewModel)?.ValidateForm())
            {
                // Reports this form's field errors and returns how many there were. Each failing
                // form overwrites lastMessage, so the message kept is the one from the last form
                // that failed.
                FieldErrorHelper.HandleFieldErrors<PersonalInformation>(ViewModel.ContactInformationsViewModel, Loc, "SingleFieldInError", out int errorCount, out lastMessage);
                totalErrorCount += errorCount;
            }
            if (!await ((IWithFormViewModel)ViewModel.CompanyAddressViewModel)?.ValidateForm())
            {
                FieldErrorHelper.HandleFieldErrors<PersonalInformation>(ViewModel.CompanyAddressViewModel, Loc, "SingleFieldInError", out int errorCount, out lastMessage);
                totalErrorCount += errorCount;
            }
            if (!await ((IWithFormViewModel)ViewModel.DeliveryAddressViewModel)?.ValidateForm())
            {
                FieldErrorHelper.HandleFieldErrors<PersonalInformation>(ViewModel.DeliveryAddressViewModel, Loc, "SingleFieldInError", out int errorCount, out lastMessage);
                totalErrorCount += errorCount;
            }

            // On failure, focus moves to an input in error and the loading button ends before the
            // error is reported, so the button is already idle when the error appears.
            if (totalErrorCount != 0)
            {
                string errorMessage = totalErrorCount == 1 ? lastMessage : Loc["ErrorsDetectedErrorMessageText"];
                await ErrorScrollerHandle.FocusInErrorInput();
                LoadingButtonEnd?.Invoke();
                await ErrorsService.OnViewModelError(new ErrorReturn
                {
                    HasErrors = true,
                    ErrorTitle = Loc["NotSaveWarningTitle"],
                    ErrorMessage = errorMessage
                });
            } else
            {
                // This path makes no direct LoadingButtonEnd call. The end signal can only come
                // from the view model's SaveEnd event, relayed by ViewModel_SaveEnd. When
                // SaveAsync returns false, nothing further happens here.
                if (await ViewModel.SaveAsync())
                {
                    await ModalService.ShowModal(SavedModalContent, SavedModalOptions);
                    // Runs after the success modal has been awaited. It passes the authenticated
                    // user's last name, first name and email, plus a fixed string, to the page's
                    // JavaScript function updateIdzCustomData.
                    await JSRuntime.InvokeVoidAsync("updateIdzCustomData", AuthenticationService.LastName, AuthenticationService.FirstName, AuthenticationService.Email, "0");
                }
            }
        }

        /// <summary>
        /// Discarding is handed entirely to the view model's Reset. No validation or modal is
        /// involved here.
        /// </summary>
        public async Task DiscardChangeAsync()
        {
            await ViewModel.Reset();
        }

        /// <summary>
        /// Relays the view model's save start to the save button, so saves started by the view
        /// model also show the loading state.
        /// </summary>
        private void ViewModel_SaveStart()
        {
            LoadingButtonStart?.Invoke();
        }

        /// <summary>
        /// Relays the view model's save end to the save button. This is the only path that ends the
        /// loading state after a validated save.
        /// </summary>
        private void ViewModel_SaveEnd()
        {
            LoadingButtonEnd?.Invoke();
        }

        /// <summary>
        /// Passes the new number to the SecurityAndConnexion child so its display matches the
        /// edited value.
        /// </summary>
        private void OnMobilePhoneUpdated(string newValue)
        {
            _securityAndConnexion.UpdateMobilePhone(newValue);
        }

        /// <summary>
        /// Waits for the parent page's user-name task. If the name comes back null, the localized
        /// "DefaultBreadcrumbTitle" is used instead.
        /// </summary>
        private async Task<string> WaitForUserInformationBreadcrumb()
        {
            string userName = await this.UserInformationsPage.GetCurrentUserNameTask;
            return userName ?? Loc["DefaultBreadcrumbTitle"];
        }

        /// <summary>
        /// The tutorial is skipped on mobile. On desktop it receives this page's step list and
        /// click script, along with local storage and configuration.
        /// </summary>
        private async Task RunTutorial()
        {
            if (MediaQueries.IsMobile)
            {
                return;
            }

            await this.Tutorials.StartTutorial(GetTutorialOptions(this.Tutorials, this.UserService, this.TutorialLoc),
                GetTutorialNavigationInfos(this.UserService), 0, this.LocalStorageService, this.Configuration, false);
        }

        /// <summary>
        /// Static and dependent only on its arguments. Both branches request the same eleven
        /// tutorial keys for the authenticated user's profile and differ only in order. On the
        /// user's own page, the personal steps come before the admin variants; when another contact
        /// is shown, the admin variants for personal information, preferences and profiles come
        /// right after Header.
        /// </summary>
        public static TutorialOptions GetTutorialOptions(TutorialManager tutorialManager, IUserService userService, IStringLocalizer<TutorialText> loc)
        {
            // Equal contact ids mean the page is showing the signed-in user's own data.
            // GetTutorialNavigationInfos makes the same test, so step order and click script stay
            // in step with each other.
            if (userService.CurrentUser.ContactId == userService.AuthentifiedUser.ContactId)
            {
                return tutorialManager.GetTutorial(userService.AuthentifiedUser.Profile, loc, new string[]
                {
                    "Welcome",
                    "LeftMenu",
                    "Header",
                    "PersonalInformations",
                    "PreferencesCenter",
                    "Profiles",
                    "UserList",
                    "UserList_Admin",
                    "PersonalInformations_Admin",
                    "PreferencesCenter_Admin",
                    "Profiles_Admin",
                });
            } else
            {
                return tutorialManager.GetTutorial(userService.AuthentifiedUser.Profile, loc, new string[]
                {
                    "Welcome",
                    "LeftMenu",
                    "Header",
                    "PersonalInformations_Admin",
                    "PreferencesCenter_Admin",
                    "Profiles_Admin",
                    "UserList",
                    "UserList_Admin",
                    "PersonalInformations",
                    "PreferencesCenter",
                    "Profiles"
                });
            }
        }

        /// <summary>
        /// Builds the click script for the tutorial, starting at the personal-information page.
        /// Each entry is keyed by a step's element data attribute. Its PreviousClicks and
        /// NextClicks list the selectors clicked when moving back or forward from that step,
        /// optionally waiting for another selector and flagging Restart.
        /// </summary>
        public static NavigationInfos GetTutorialNavigationInfos(IUserService userService)
        {
            NavigationInfos navigationInfos = new NavigationInfos()
            {
                StartUrl = PageUrls.PersonalInformations
            };
            // Own-profile script. Forward order runs through elements 2, 3, 5 and 7, then to the
            // user list (9), the modal steps 10, 12 and 11, another user's view (4), and then 6
            // and 8.
            if (userService.CurrentUser.ContactId == userService.AuthentifiedUser.ContactId)
            {
                navigationInfos.Infos.AddRange(new NavigationInfo[]
                {
                    new NavigationInfo()
                    {
                        // From element 2, moving forward clicks element 3. No entry in the shown
                        // list gives element 2 a backward click.
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(2),
                        NextClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(3)
                            }
                        }
                    },
                    new NavigationInfo()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(3),
                        NextClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(5)
                            }
                        }
                    },
                    new NavigationInfo()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(5),
                        PreviousClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(3)
                            }
                        },
                        NextClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(7)
                            }
                        }
                    },
                    new NavigationInfo()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(7),
                        PreviousClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(5)
                            }
                        },
                        NextClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                // Leaving element 7 clicks the user-list navigation and waits for
                                // the grid header before the tutorial continues on that page.
                                TargetQuerySelector = "[data-tutorialnav='user-list']",
                                WaitForElementQuerySelector = ".datagrid-header",
                                Restart = true
                            }
                        }
                    },
                    new NavigationInfo()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(9),
                        PreviousClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                // Going back from element 9 takes two clicks: return to the
                                // personal-information page and wait for element 7, then click
                                // element 7 with Restart set.
                                TargetQuerySelector = "[data-tutorialnav='personal-informations']",
                                WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(7)
                            },
                            new NavigationClick()
                            {
                                TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(7),
                                Restart = true
                            }
                        }
                    },
                    new NavigationInfo()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(10),
                        NextClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                // Moving on from element 10 clicks element 10 itself and waits for
                                // ".modal-bg" to appear before continuing.
                                TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(10),
                                WaitForElementQuerySelector = ".modal-bg",
                                Restart = true
                            }
                        }
                    },
                    new NavigationInfo()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(12),
                        PreviousClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                // Element 12 closes the modal through ".close" in both directions.
                                TargetQuerySelector = ".close"
                            }
                        },
                        NextClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                TargetQuerySelector = ".close"
                            }
                        }
                    },
                    new NavigationInfo()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(11),
                        PreviousClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                // Going back from element 11 reopens the modal by clicking element
                                // 10 and waiting for ".modal-bg", mirroring the forward step from
                                // 10.
                                TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(10),
                                WaitForElementQuerySelector = ".modal-bg",
                                Restart = true
                            }
                        },
                        NextClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                // Moving on from element 11 clicks the show-other-user control and
                                // waits for element 4, which leads into the other-user steps.
                                TargetQuerySelector = "[data-tutorialnav='show-other-user']",
                                WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(4),
                                Restart = true
                            }
                        }
                    },
                    new NavigationInfo()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(4),
                        PreviousClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                // Going back from element 4 returns to the user list and waits for
                                // element 11.
                                TargetQuerySelector = "[data-tutorialnav='user-list']",
                                WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(11),
                                Restart = true
                            }
                        },
                        NextClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(6)
                            }
                        }
                    },
                    new NavigationInfo()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(6),
                        PreviousClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(4)
                            }
                        },
                        NextClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                // Moving on from element 6 clicks element 7 and waits for element
                                // 8 before continuing with Restart set. The other-user script uses
                                // the same click.
                                TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(7),
                                WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(8),
                                Restart = true
                            }
                        }
                    },
                    new NavigationInfo()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(8),
                        PreviousClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(6)
                            }
                        }
                    }
                });
            }
            else
            {
                // Other-user script. Forward order runs through elements 2, 4, 6 and 8, then the
                // user list (9) and modal steps 10, 12 and 11, then the personal page for elements
                // 3, 5 and 7.
                navigationInfos.Infos.AddRange(new NavigationInfo[]
                {
                    new NavigationInfo()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(2),
                        NextClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(4)
                            }
                        }
                    },
                    new NavigationInfo()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(4),
                        NextClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(6)
                            }
                        }
                    },
                    new NavigationInfo()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(6),
                        PreviousClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(4)
                            }
                        },
                        NextClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                // Element 8 only appears after element 7 is clicked, so this click
                                // waits for it.
                                TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(7),
                                WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(8),
                                Restart = true
                            }
                        }
                    },
                    new NavigationInfo()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(8),
                        PreviousClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(6)
                            }
                        },
                        NextClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                // Leaving element 8 goes to the user list and waits for its grid
                                // header.
                                TargetQuerySelector = "[data-tutorialnav='user-list']",
                                WaitForElementQuerySelector = ".datagrid-header",
                                Restart = true
                            }
                        }
                    },
                    new NavigationInfo()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(9),
                        PreviousClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                // Going back from element 9 returns through show-other-user and
                                // waits for element 7, then clicks element 7 and waits for element
                                // 8.
                                TargetQuerySelector = "[data-tutorialnav='show-other-user']",
                                WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(7)
                            },
                            new NavigationClick()
                            {
                                TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(7),
                                WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(8),
                                Restart = true
                            }
                        }
                    },
                    new NavigationInfo()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(10),
                        NextClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(10),
                                WaitForElementQuerySelector = ".modal-bg",
                                Restart = true
                            }
                        }
                    },
                    new NavigationInfo()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(12),
                        PreviousClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                TargetQuerySelector = ".close"
                            }
                        },
                        NextClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                TargetQuerySelector = ".close"
                            }
                        }
                    },
                    new NavigationInfo()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(11),
                        PreviousClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(10),
                                WaitForElementQuerySelector = ".modal-bg",
                                Restart = true
                            }
                        },
                        NextClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                // Moving on from element 11 opens the personal-information page
                                // and waits for element 3.
                                TargetQuerySelector = "[data-tutorialnav='personal-informations']",
                                WaitForElementQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(3),
                                Restart = true
                            }
                        }
                    },
                    new NavigationInfo()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(3),
                        PreviousClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                // Going back from element 3 returns to the user list and waits for
                                // its grid header.
                                TargetQuerySelector = "[data-tutorialnav='user-list']",
                                WaitForElementQuerySelector = ".datagrid-header",
                                Restart = true
                            }
                        },
                        NextClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(5)
                            }
                        }
                    },
                    new NavigationInfo()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(5),
                        PreviousClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(3)
                            }
                        },
                        NextClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(7)
                            }
                        }
                    },
                    new NavigationInfo()
                    {
                        CurrentStepElementDataAttribute = TutorialManager.GetElementDataAttributes(7),
                        PreviousClicks = new List<NavigationClick>()
                        {
                            new NavigationClick()
                            {
                                TargetQuerySelector = TutorialManager.GetElementDataAttributeQuerySelector(5)
                            }
                        }
                    }
                });
            }
            // Only the branch chosen by the contact comparison fills Infos.
            return navigationInfos;
        }

        /// <summary>
        /// Unregisters from the loading-button manager only when the page is editable, matching the
        /// registration in OnInitialized.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            if (!ViewModel.Readonly)
            {
                LoadingButtonManager.DisposeComponent(this);
            }
        }
    }
}
