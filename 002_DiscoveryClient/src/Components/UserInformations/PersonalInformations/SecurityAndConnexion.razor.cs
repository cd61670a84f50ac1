/*
 * Shows the account's email, password and mobile phone as read-only inputs, each with a button
 * that starts an update of that value. On desktop the button opens one of three Modal components
 * holding the matching update form, waits for its boolean result, resets the form's view model and
 * shows a success modal when the save succeeded. On mobile the button only raises the matching
 * EventCallback for the parent. The modals are declared in BuildRenderTree, their references are
 * captured during rendering, and their options are set in the first OnAfterRender, so the options
 * reach the modals from the second render on. Email and CellPhoneNumber follow
 * UserService.CurrentUser through a PropertyChanged subscription made in OnInitialized and removed
 * in Dispose.
 */
#nullable enable
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Buttons;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.Modals;
using Discovery.Client.Extensions;
using Discovery.Client.Shared;
using Privivan.Blazor.Components.CallToAction;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;
using System.Linq.Expressions;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.ViewModels.ViewModel.UpdateViewModel;

namespace Discovery.Client.Components.UserInformations.PersonalInformations
{
    /// <summary>
    /// Composant de la sécurité et de la connexion.
    /// </summary>
    public partial class SecurityAndConnexion : ComponentBase, IDisposable
    {
        /// <summary>
        /// Id given to the mobile LoadingButton in BuildRenderTree. It is a public constant, so
        /// code outside the class can refer to the same button.
        /// </summary>
        public const string SaveLoadingButtonId = "ED40GDE6-17C76-4FDD-94ED-E904E44452E2";

        #region Variables Blazor

        /// <summary>
        /// Three localizers are used. Loc holds this component's labels and titles,
        /// PersonalInformationLoc holds the shared save and unsaved-changes texts, and
        /// UserInformationsLoc supplies only the unsaved-changes popup body.
        /// </summary>
        [Inject]
        private IStringLocalizer<SecurityAndConnexionLoc> Loc { get; set; } = default!;

        [Inject]
        private IStringLocalizer<PersonalInformation> PersonalInformationLoc { get; set; } = default!;
        [Inject]
        private IStringLocalizer<Discovery.Client.Pages.UserInformations> UserInformationsLoc { get; set; } = default!;

        /// <summary>
        /// Read only by GetConfirmMessage, for the CookieAuthenticationExpireTimeSpan value.
        /// </summary>
        [Inject]
        private IConfiguration Configuration { get; set; } = default!;

        /// <summary>
        /// Shows the success modal and the unsaved-changes confirmation. Both are separate from the
        /// three Modal instances this component renders itself.
        /// </summary>
        [Inject]
        private IModalService ModalService { get; set; } = null!;

        /// <summary>
        /// Read once in OnInitialized. The resulting MediaQueries picks the mobile or desktop path
        /// for every later render and event in this component.
        /// </summary>
        [Inject]
        private IMediaQueriesService MediaQueriesService { get; set; } = null!;

        /// <summary>
        /// Source of Email and CellPhoneNumber through its PropertyChanged event. UpdateMobilePhone
        /// also writes a new number back into CurrentUser.
        /// </summary>
        [Inject]
        private IUserService UserService { get; set; } = null!;

        /// <summary>
        /// Used only by DiscardChangeAndCloseAsync, which dereferences it with !, so the mobile
        /// reset button needs an ancestor that cascades this value.
        /// </summary>
        [CascadingParameter]
        private NavMenuMobileHandle? NavMenuMobileHandle { get; set; }

        [CascadingParameter]
        private Collapsible? Collapsible { get; set; }

        /// <summary>
        /// The three callbacks are raised in place of opening a modal when MediaQueries.IsMobile is
        /// true.
        /// </summary>
        [Parameter]
        public EventCallback OnClickedToUpdateEmail { get; set; }

        [Parameter]
        public EventCallback OnClickedToUpdateMobilePhone { get; set; }

        [Parameter]
        public EventCallback OnClickedToUpdatePassword { get; set; }
        #endregion

        #region Variables Components

        /// <summary>
        /// Set by AddComponentReferenceCapture in the desktop block of BuildRenderTree, so they
        /// stay null until the first desktop render has run. The opening handlers await Show() on
        /// them.
        /// </summary>
        private Modal? _updateEmailModal;
        private Modal? _updateMobilePhoneModal;
        private Modal? _updatePasswordModal;

        /// <summary>
        /// Update forms rendered inside each modal's Content fragment. Their ViewModel feeds the
        /// close check and is reset after each modal closes.
        /// </summary>
        private UpdateEmailModal? _updateEmailModalContent;
        private UpdateMobilePhoneModal? _updateMobilePhoneModalContent;
        private UpdatePasswordModal? _updatePasswordModalContent;

        /// <summary>
        /// Null during the first render. OnAfterRender fills them, and the Modal receives them on
        /// the following render.
        /// </summary>
        private IModalOptions? _updateEmailModalOptions;
        private IModalOptions? _updateMobilePhoneModalOptions;
        private IModalOptions? _updatePasswordModalOptions;
        #endregion

        /// <summary>
        /// Bound to the disabled inputs. They change only through UserService_PropertyChanged,
        /// UpdateMobilePhone or the inputs' ValueChanged callbacks.
        /// </summary>
        private string? Email { get; set; }
        private string? CellPhoneNumber { get; set; }
        private MediaQueries MediaQueries { get; set; } = default!;

        /// <summary>
        /// Runs before the first render, so MediaQueries is known when BuildRenderTree chooses
        /// between the mobile footer and the desktop modals. LoadingButtonManager is set up only on
        /// mobile, the only case where the LoadingButton is rendered.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            MediaQueries = MediaQueriesService.GetMediaQueries();
            if (MediaQueries.IsMobile)
            {
                LoadingButtonManager.SetupComponent(this);
            }

            // Paired with the removal in Dispose. Email and CellPhoneNumber get their values only
            // when this event reports a CurrentUser change.
            UserService.PropertyChanged += UserService_PropertyChanged;
        }

        /// <summary>
        /// All work here happens on the first render only. Later renders, including the one
        /// requested below, skip it, so the StateHasChanged call cannot loop.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);

            if (firstRender)
            {
                // The option builders dereference each content component's ViewModel with !, so
                // this step relies on every Modal having rendered its Content fragment during the
                // first pass.
                if (!MediaQueries.IsMobile)
                {
                    new List<ErrorScrollerAction>()
                    {
                        new ErrorScrollerAction()
                        {
                            Action = async () =>
                            {
                                await Collapsible!.Toggle(false);
                            }
                        }
                    };

                    // The ??= builds each set of options once. The Modal receives them on the
                    // render asked for here, because the first render passed null.
                    _updateEmailModalOptions ??= GetModalOptions(Loc["Email_Update_Title"], GetCloseModalFunction(_updateEmailModalContent!.ViewModel!));
                    _updateMobilePhoneModalOptions ??= GetModalOptions(Loc["MobilePhone_Update_Title"], GetCloseModalFunction(_updateMobilePhoneModalContent!.ViewModel!));
                    _updatePasswordModalOptions ??= GetModalOptions(Loc["Password_Update_Title"], GetCloseModalFunction(_updatePasswordModalContent!.ViewModel!));
                    // Asks for the second render that passes the new options to the three Modal
                    // components.
                    StateHasChanged();
                }
                else
                {
                    string id = InputHelper.CreateId(nameof(Email));
                    new List<ErrorScrollerAction>()
                    {
                        new ErrorScrollerAction()
                        {
                            Action = () =>
                            {
                                return Task.CompletedTask;
                            },
                            AttributeToScroll = $"[data-navmenumobilebody='navmenumobile_{id}']"
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Desktop flow: Show() completes when the modal closes. The form is then reset whatever
        /// the outcome, so the next opening starts empty. The success message here is
        /// DefaultConfirmationMessage used directly, whereas email and password go through
        /// GetConfirmMessage.
        /// </summary>
        protected async Task OnUpdateMobilePhoneOpening()
        {
            if (MediaQueries.IsMobile)
            {
                OnClickedToUpdateMobilePhone.InvokeAsync();
            }
            else
            {
                var result = await _updateMobilePhoneModal!.Show();
                _updateMobilePhoneModalContent!.ViewModel!.Reset();
                // A true result comes only from the validate button, whose callback wraps
                // SaveViewAsync's result. The cancel and header close buttons use
                // ModalButton.BoolResult(false), so no success modal follows them.
                if ((bool)(result as ModalBoolResult)!)
                {
                    await ModalService.ShowSuccessModal(PersonalInformationLoc["SaveOkTitle"], Loc["DefaultConfirmationMessage"]);
                }
            }
        }
        /// <summary>
        /// Same flow as the mobile-phone handler. The success text comes from GetConfirmMessage
        /// with the UpdatePasswordValidation template.
        /// </summary>
        protected async Task OnUpdatePasswordOpening()
        {
            if (MediaQueries.IsMobile)
            {
                OnClickedToUpdatePassword.InvokeAsync();
            }
            else
            {
                var result = await _updatePasswordModal!.Show();
                _updatePasswordModalContent!.ViewModel!.Reset();
                if ((bool)(result as ModalBoolResult)!)
                {
                    await ModalService.ShowSuccessModal(PersonalInformationLoc["SaveOkTitle"], GetConfirmMessage(Loc["UpdatePasswordValidation"]));
                }
            }
        }
        /// <summary>
        /// Same flow as the mobile-phone handler. The success text comes from GetConfirmMessage
        /// with the UpdateEmailValidation template.
        /// </summary>
        protected async Task OnUpdateEmailModalOpening()
        {
            if (MediaQueries.IsMobile)
            {
                OnClickedToUpdateEmail.InvokeAsync();
            }
            else
            {
                var result = await _updateEmailModal!.Show();
                _updateEmailModalContent!.ViewModel!.Reset();
                if ((bool)(result as ModalBoolResult)!)
                {
                    await ModalService.ShowSuccessModal(PersonalInformationLoc["SaveOkTitle"], GetConfirmMessage(Loc["UpdateEmailValidation"]));
                }
            }
        }

        /// <summary>
        /// Wraps the form's SaveViewAsync result in a ModalBoolResult, so the awaiting opening
        /// handler sees true only when the save reported success.
        /// </summary>
        private static ModalButtonCallback GetModalValidateButtonCallback(IUpdateSecurityAndConnexionModal updateView)
        {
            return async (options, modal) =>
            {
                return new ModalBoolResult(await updateView.SaveViewAsync());
            };
        }

        /// <summary>
        /// Function allowing to close modal.
        /// </summary>
        private Func<IModalOptions, Task<bool>> GetCloseModalFunction(IUpdateViewModel updateViewModel)
        {
            // Gate consulted before a modal closes. An empty form closes at once. A form with data
            // asks first: if the user typed a new email and clicks close, IsAnyDataInForm is true,
            // the warning appears, "exit" returns true and closes, and "stay" returns false and
            // keeps the modal open.
            return async options =>
            {
                bool isModalClosable = !updateViewModel.IsAnyDataInForm();
                if(!isModalClosable)
                {
                    isModalClosable = await ExitModalConfirmationAsync();
                }
                return isModalClosable;
            };
        }

        /// <summary>
        /// Builds the header close button, whose closing is gated by closeModalFunction and which
        /// yields BoolResult(false), so closing this way never triggers the success modal.
        /// </summary>
        private static ModalOptions GetModalOptions(string title, Func<IModalOptions, Task<bool>> closeModalFunction)
        {
            var closeButton = new ModalButton("close", closeModalFunction, ModalButton.BoolResult(false), "btn-round s cta-3 material-icons close");
            return new ModalOptions(ModalType.Success, title, closeButton)
            {
                CssClass = "modal-max-width"
            };
        }

        /// <summary>
        /// With a non-empty setting, for example "30", the template's {0} is filled with "30". A
        /// missing or empty setting returns DefaultConfirmationMessage and ignores the passed
        /// template. string.Format throws FormatException if the template references more than the
        /// single argument.
        /// </summary>
        private string GetConfirmMessage(string confirmationMessage)
        {
            if (!string.IsNullOrEmpty(Configuration["CookieAuthenticationExpireTimeSpan"])) { return string.Format(confirmationMessage, Configuration["CookieAuthenticationExpireTimeSpan"]); }
            return Loc["DefaultConfirmationMessage"].ToString();
        }

        /// <summary>
        /// Warning modal with an exit button that yields true and a stay button that yields false.
        /// TypedState of the ModalResult&lt;bool&gt; is returned to GetCloseModalFunction as the
        /// decision to close.
        /// </summary>
        private async Task<bool> ExitModalConfirmationAsync()
        {
            ModalOptions modalOptions = new(ModalType.Warning, PersonalInformationLoc["UnsaveTitle"], new ModalCloseButton(true), new ModalButton(PersonalInformationLoc["UnsaveExitButtonText"], true, ModalButton.BoolResult(true), "btn-2 cta-2"), new ModalButton(PersonalInformationLoc["UnsaveStayButtonText"], true, ModalButton.BoolResult(false), "btn-2 cta"));
            var result = await ModalService.ShowModal(UnSaveConfirmationBodyContent, modalOptions);
            return (result as ModalResult<bool>)!.TypedState;
        }

        /// <summary>
        /// Body of the unsaved-changes warning: a single localized text node.
        /// </summary>
        private RenderFragment UnSaveConfirmationBodyContent(IModalOptions options)
        {
            return builder => builder.AddContent(0, UserInformationsLoc["PreferencesCenterUnsavedPopupText"].Value);
        }

        #region Mobile events
        /// <summary>
        /// Mobile reset action. It only closes the menu; nothing here saves or restores values.
        /// </summary>
        public async Task DiscardChangeAndCloseAsync()
        {
            await NavMenuMobileHandle!.CloseMenu();
        }

        /// <summary>
        /// Called through UpdateMobilePhoneModal's OnMobileUpdated. Null or empty values are
        /// ignored; otherwise the chained assignment stores the number both in CurrentUser and in
        /// the local field shown by the phone input.
        /// </summary>
        public void UpdateMobilePhone(string? newValue)
        {
            if (!string.IsNullOrEmpty(newValue))
            {
                UserService.CurrentUser!.CellPhoneNumber = CellPhoneNumber = newValue;
            }
        }
        #endregion

        /// <summary>
        /// Reacts only to CurrentUser changes and dereferences CurrentUser with !, so that event
        /// must come with a non-null user. Each field is compared first, and a render is requested
        /// only if at least one value actually changed.
        /// </summary>
        private void UserService_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IUserService.CurrentUser))
            {
                bool shouldRender = false;
                if(Email != UserService.CurrentUser!.Email)
                {
                    Email = UserService.CurrentUser.Email;
                    shouldRender = true;
                }
                if(CellPhoneNumber != UserService.CurrentUser.CellPhoneNumber)
                {
                    CellPhoneNumber = UserService.CurrentUser.CellPhoneNumber;
                    shouldRender = true;
                }
                if (shouldRender)
                {
                    StateHasChanged();
                }
            }
        }
        #region Disposable
        /// <summary>
        /// Without this removal the service's event would keep a reference to this component and go
        /// on calling its handler after the component is gone.
        /// </summary>
        public void Dispose()
        {
            UserService.PropertyChanged -= UserService_PropertyChanged;
        }
        #endregion

        #region Rendering
        /// <summary>
        /// Written by hand. Each sequence number is a fixed constant per call site, so the renderer
        /// can match frames across renders. The mobile and desktop blocks use separate number
        /// ranges, so switching branches never reuses a number.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "change-email input-ctn");

            builder.OpenElement(2, "div");
            builder.OpenComponent<DiscoveryInputTextWithButton>(3);
            builder.AddAttribute(4, "UseEditForm", false);
            builder.AddAttribute(5, "Id", InputHelper.CreateId(nameof(Email)));
            builder.AddAttribute(6, "disabled", true);
            builder.AddAttribute(7, "Label", Loc["EmailAddress"].Value);
            builder.AddAttribute(8, "OnClickedCallBack", EventCallback.Factory.Create<EventArgs>(this, OnUpdateEmailModalOpening));
            builder.AddAttribute(9, "Value", Email);
            // Value, ValueChanged and ValueExpression together make up the two-way binding the
            // input component expects.
            builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Email = value));
            builder.AddAttribute(11, "ValueExpression", (Expression<Func<string?>>)(() => Email));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(12, "\n    ");

            builder.OpenElement(13, "div");
            builder.OpenComponent<DiscoveryInputPasswordWithButton>(14);
            builder.AddAttribute(15, "Id", InputHelper.CreateId("Password"));
            builder.AddAttribute(16, "disabled", true);
            builder.AddAttribute(17, "Label", Loc["Password"].Value);
            // A fixed mask is shown, because no password value is ever read or stored here.
            builder.AddAttribute(18, "Value", "********");
            builder.AddAttribute(19, "OnClickedCallBack", EventCallback.Factory.Create<DiscoveryInputPasswordWithButton>(this, OnUpdatePasswordOpening));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(20, "\n    ");

            builder.OpenElement(21, "div");
            builder.OpenComponent<DiscoveryInputPhoneWithButton>(22);
            builder.AddAttribute(23, "Id", InputHelper.CreateId(nameof(CellPhoneNumber)));
            builder.AddAttribute(24, "disabled", true);
            builder.AddAttribute(25, "Label", Loc["CellPhoneNumber"].Value);
            builder.AddAttribute(26, "autoComplete", "off");
            builder.AddAttribute(27, "OnClickedCallBack", EventCallback.Factory.Create<DiscoveryInputPasswordWithButton>(this, OnUpdateMobilePhoneOpening));
            builder.AddAttribute(28, "Value", CellPhoneNumber);
            builder.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => CellPhoneNumber = value));
            builder.AddAttribute(30, "ValueExpression", (Expression<Func<string?>>)(() => CellPhoneNumber));
            builder.CloseComponent();
            builder.CloseElement();

            // Mobile-only footer holding the save LoadingButton, the reset action and a spacer,
            // all inside the outer container.
            if (MediaQueries.IsMobile)
            {
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "mobile-footer");
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "mandatory-field");
                builder.AddContent(35, PersonalInformationLoc["MandatoryField"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(36, "\n            ");

                // Uses SaveLoadingButtonId, the same id the class exposes as a constant.
                builder.OpenComponent<LoadingButton>(37);
                builder.AddAttribute(38, "Text", PersonalInformationLoc["SaveButtonText"].Value);
                builder.AddAttribute(39, "LoadingText", PersonalInformationLoc["SaveButtonLoadingText"].Value);
                builder.AddAttribute(40, "Id", SaveLoadingButtonId);
                builder.CloseComponent();
                builder.AddMarkupContent(41, "\n            ");

                builder.OpenComponent<CallToAction>(42);
                builder.AddAttribute(43, "CtaStyle", (CtaStyle?)CtaStyle.Secondary);
                builder.AddAttribute(44, "CtaType", CtaType.Button);
                builder.AddAttribute(45, "CtaSize", CtaSize.Medium);
                builder.AddAttribute(46, "CtaText", PersonalInformationLoc["ResetButtonText"].Value);
                builder.AddAttribute(47, "OnClick", EventCallback.Factory.Create(this, DiscardChangeAndCloseAsync));
                builder.CloseComponent();
                builder.AddMarkupContent(48, "\n            ");

                builder.OpenComponent<Spacer6>(49);
                builder.AddAttribute(50, "Vertical", true);
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();

            // Desktop-only block with one Modal per editable value. Each modal pairs a form in
            // Content with a cancel button and a validate button in Buttons.
            if (MediaQueries.IsDesktop)
            {
                builder.OpenComponent<Modal>(51);
                // Null on the first render, and the built options from the next render on.
                builder.AddAttribute(52, "Options", _updateEmailModalOptions);
                builder.AddAttribute(53, "Content", (RenderFragment<IModalOptions>)(context => contentBuilder =>
                {
                    contentBuilder.OpenComponent<UpdateEmailModal>(54);
                    contentBuilder.AddComponentReferenceCapture(55, value => _updateEmailModalContent = (UpdateEmailModal)value);
                    contentBuilder.CloseComponent();
                }));
                builder.AddAttribute(56, "Buttons", (RenderFragment)(buttonsBuilder =>
                {
                    buttonsBuilder.OpenComponent<ModalSecondaryButton>(57);
                    buttonsBuilder.AddAttribute(58, "Text", Loc["Cancel"].Value);
                    buttonsBuilder.AddAttribute(59, "Callback", ModalButton.BoolResult(false));
                    // The Buttons fragment dereferences the captured content reference, so it
                    // relies on the Content fragment having been rendered and captured before the
                    // buttons are built.
                    buttonsBuilder.AddAttribute(60, "CloseModalFunction", GetCloseModalFunction(_updateEmailModalContent!.ViewModel!));
                    buttonsBuilder.CloseComponent();
                    buttonsBuilder.AddMarkupContent(61, "\n            ");
                    buttonsBuilder.OpenComponent<ModalLoadingButton>(62);
                    buttonsBuilder.AddAttribute(63, "Text", Loc["Validate"].Value);
                    buttonsBuilder.AddAttribute(64, "LoadingText", PersonalInformationLoc["SaveButtonLoadingText"].Value);
                    buttonsBuilder.AddAttribute(65, "Callback", GetModalValidateButtonCallback(_updateEmailModalContent!));
                    // The validate button closes the modal only when ValidateForm returns true. An
                    // invalid form keeps it open, and no result is produced yet.
                    buttonsBuilder.AddAttribute(66, "CloseModalFunction", new Func<IModalOptions, Task<bool>>(async modalOptions => await _updateEmailModalContent!.ValidateForm()));
                    buttonsBuilder.CloseComponent();
                }));
                // Captures the Modal instance that OnUpdateEmailModalOpening shows.
                builder.AddComponentReferenceCapture(67, value => _updateEmailModal = (Modal)value);
                builder.CloseComponent();

                builder.OpenComponent<Modal>(68);
                builder.AddAttribute(69, "Options", _updateMobilePhoneModalOptions);
                builder.AddAttribute(70, "Content", (RenderFragment<IModalOptions>)(context => contentBuilder =>
                {
                    contentBuilder.OpenComponent<UpdateMobilePhoneModal>(71);
                    // Routes a number confirmed in the phone form to UpdateMobilePhone, so the
                    // disabled phone input shows it.
                    contentBuilder.AddAttribute(72, "OnMobileUpdated", EventCallback.Factory.Create<string>(this, UpdateMobilePhone));
                    contentBuilder.AddComponentReferenceCapture(73, value => _updateMobilePhoneModalContent = (UpdateMobilePhoneModal)value);
                    contentBuilder.CloseComponent();
                }));
                builder.AddAttribute(74, "Buttons", (RenderFragment)(buttonsBuilder =>
                {
                    buttonsBuilder.OpenComponent<ModalSecondaryButton>(75);
                    buttonsBuilder.AddAttribute(76, "Text", Loc["Cancel"].Value);
                    buttonsBuilder.AddAttribute(77, "Callback", ModalButton.BoolResult(false));
                    buttonsBuilder.AddAttribute(78, "CloseModalFunction", GetCloseModalFunction(_updateMobilePhoneModalContent!.ViewModel!));
                    buttonsBuilder.CloseComponent();
                    buttonsBuilder.AddMarkupContent(79, "\n            ");
                    buttonsBuilder.OpenComponent<ModalLoadingButton>(80);
                    buttonsBuilder.AddAttribute(81, "Text", Loc["Validate"].Value);
                    buttonsBuilder.AddAttribute(82, "LoadingText", PersonalInformationLoc["SaveButtonLoadingText"].Value);
                    buttonsBuilder.AddAttribute(83, "Callback", GetModalValidateButtonCallback(_updateMobilePhoneModalContent!));
                    buttonsBuilder.AddAttribute(84, "CloseModalFunction", new Func<IModalOptions, Task<bool>>(async modalOptions => await _updateMobilePhoneModalContent!.ValidateForm()));
                    buttonsBuilder.CloseComponent();
                }));
                builder.AddComponentReferenceCapture(85, value => _updateMobilePhoneModal = (Modal)value);
                builder.CloseComponent();

                builder.OpenComponent<Modal>(86);
                builder.AddAttribute(87, "Options", _updatePasswordModalOptions);
                builder.AddAttribute(88, "Content", (RenderFragment<IModalOptions>)(context => contentBuilder =>
                {
                    contentBuilder.OpenComponent<UpdatePasswordModal>(89);
                    contentBuilder.AddComponentReferenceCapture(90, value => _updatePasswordModalContent = (UpdatePasswordModal)value);
                    contentBuilder.CloseComponent();
                }));
                builder.AddAttribute(91, "Buttons", (RenderFragment)(buttonsBuilder =>
                {
                    buttonsBuilder.OpenComponent<ModalSecondaryButton>(92);
                    buttonsBuilder.AddAttribute(93, "Text", Loc["Cancel"].Value);
                    buttonsBuilder.AddAttribute(94, "Callback", ModalButton.BoolResult(false));
                    buttonsBuilder.AddAttribute(95, "CloseModalFunction", GetCloseModalFunction(_updatePasswordModalContent!.ViewModel!));
                    buttonsBuilder.CloseComponent();
                    buttonsBuilder.AddMarkupContent(96, "\n            ");
                    buttonsBuilder.OpenComponent<ModalLoadingButton>(97);
                    buttonsBuilder.AddAttribute(98, "Text", Loc["Validate"].Value);
                    buttonsBuilder.AddAttribute(99, "LoadingText", PersonalInformationLoc["SaveButtonLoadingText"].Value);
                    buttonsBuilder.AddAttribute(100, "Callback", GetModalValidateButtonCallback(_updatePasswordModalContent!));
                    buttonsBuilder.AddAttribute(101, "CloseModalFunction", new Func<IModalOptions, Task<bool>>(async modalOptions => await _updatePasswordModalContent!.ValidateForm()));
                    buttonsBuilder.CloseComponent();
                }));
                builder.AddComponentReferenceCapture(102, value => _updatePasswordModal = (Modal)value);
                builder.CloseComponent();
            }
        }
        #endregion
    }
}
