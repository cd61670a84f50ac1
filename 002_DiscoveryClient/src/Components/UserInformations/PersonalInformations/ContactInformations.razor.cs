/*
 * Shows a user's contact details (civility, last name, first name and professional phone) as
 * read-only text or as an editable form, with the render tree written by hand. In edit mode,
 * ReverseCascadingEditContext hands the form's EditContext back into this component, which passes
 * it on to the view model; after the first render that context is registered with the error
 * scroller, in a different way for desktop and mobile. SaveViewAsync validates through the view
 * model and either reports the field errors or saves and shows the saved modal. The view model's
 * SaveStart and SaveEnd events are re-raised here so the mobile LoadingButton can follow the save.
 * The component also supplies its breadcrumb URL, title and allowed ancestor pages.
 */
using System.Linq.Expressions;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.BusinessLogic.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;
using Discovery.BusinessLogic.Models;
using Discovery.Client.Extensions;
using Discovery.Client.Components.Errors;
using Discovery.Client.Components.Buttons;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Shared;
using Discovery.ViewModels.Forms;
using Discovery.ViewModels.ViewModel;
using Privivan.Blazor.Components.CallToAction;
using Microsoft.JSInterop;

namespace Discovery.Client.Components.UserInformations.PersonalInformations;

/// <summary>
/// Links the button whose id is SaveLoadingButtonId to SaveViewAsync and to the SaveStart and
/// SaveEnd events; nameof keeps these names in step with the members below.
/// </summary>
[LoadingButtonEvents(SaveLoadingButtonId, nameof(SaveViewAsync), nameof(SaveStart), nameof(SaveEnd))]
public class ContactInformations
    : ViewBase<IContactInformationsViewModel, UserModel>, IWithBreadcrumbPage
{
    /// <summary>
    /// The same id is passed to the LoadingButton in BuildFormContent, so both places must keep
    /// this one constant.
    /// </summary>
    public const string SaveLoadingButtonId = "DC39FCD5-06B6-4FDD-94ED-E904E44452E1";
    [Inject] private IStringLocalizer<ContactInformations> Loc { get; set; } = null!;
    [Inject] private IStringLocalizer<PersonalInformation> PersonalInformationLoc { get; set; } = null!;
    [Inject] private IErrorsService ErrorsService { get; set; } = null!;
    [Inject] private IModalService ModalService { get; set; } = null!;
    [Inject] private IConfiguration Configuration { get; set; } = null!;
    [Inject] public INavigationService NavigationService { get; set; } = null!;


    [CascadingParameter] private NavMenuMobileHandle NavMenuMobileHandle { get; set; } = null!;
    [Parameter] public int ContactId { get; set; }
    [Parameter] public PersonalInformation PersonalInformationView { get; set; } = null!;
    [Parameter] public RenderFragment<IModalOptions>? SavedModalContent { get; set; }
    public IModalOptions? SavedModalOptions { get; private set; }
    [Parameter] public RenderFragment<IModalOptions>? ModificationCellPhoneNumberInfoContent { get; set; }
    public IModalOptions? ModificationCellPhoneNumberInfoModalOptions { get; private set; }
    [CascadingParameter] private ErrorScrollerHandle ErrorScrollerHandle { get; set; } = null!;
    [CascadingParameter] private Collapsible? Collapsible { get; set; } = null!; // peut être null selon le chemin pris pour ouvrir le menu de navigation (principal ou mobile)

    /// <summary>
    /// The getter returns null, despite the non-nullable type, until ReverseCascadingEditContext
    /// first calls ValueChanged; BuildFormContent passes this value as its initial Value.
    /// </summary>
    private EditContext EditContext
    {
        get => _editContext!;
        set
        {
            // The view model is only reassigned when a different EditContext instance arrives, so
            // repeated ValueChanged calls carrying the same context do nothing.
            if (!EqualityComparer<EditContext>.Default.Equals(value, _editContext))
            {
                _editContext = value;
                ViewModel.EditContext = value;
            }
        }
    }

    /// <summary>
    /// Maps a field name to its phone input and is given to PhoneValidator as PairedFieldsName; it
    /// is empty on the first render and gets its single ProfessionalPhoneNumber entry in
    /// OnAfterRender.
    /// </summary>
    Dictionary<string, DiscoveryInputPhone> _phoneValidatorFields = new();
    private Microsoft.AspNetCore.Components.Forms.EditContext? _editContext;
    /// <summary>
    /// Assigned by the component reference capture on the professional phone input, so it stays
    /// null until the editable form has rendered once.
    /// </summary>
    private DiscoveryInputPhone _professionalDiscoveryInputPhone = null!;

    /// <summary>
    /// Desktop puts the text inputs side by side with inline-block; on mobile no class is added, so
    /// they keep their default layout.
    /// </summary>
    private string InputTextDimensionClass => !MediaQueries.IsMobile ? "inline-block" : string.Empty;
    private string ReadonlyAlignmentDirectionClass=> !MediaQueries.IsMobile ? "flex-row" : "flex-col";

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // Only the mobile layout renders the LoadingButton, as DisposeManagedResources expects.
        if (MediaQueries.IsMobile)
            LoadingButtonManager.SetupComponent(this);
        // These handlers only re-raise the view model's events as this component's SaveStart and
        // SaveEnd.
        ViewModel.SaveStart += ViewModel_SaveStart;
        ViewModel.SaveEnd += ViewModel_SaveEnd;
        // Built once here and reused by every successful save in SaveViewAsync.
        SavedModalOptions = new ModalOptions(BusinessLogic.Enumerations.ModalType.Ok, Loc["SaveOkTitle"]
            , new ModalCloseButton(false));
    }

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        // Registration happens once, on the first render, and only in edit mode, because the
        // read-only branch renders no form, no EditContext and no phone input. If Readonly changes
        // after the first render, nothing is registered.
        if (firstRender && !ViewModel.Readonly)
        {
            // Add runs only once per instance because it is guarded by firstRender, so the
            // duplicate key it would otherwise hit never occurs.
            _phoneValidatorFields.Add(nameof(ViewModel.ProfessionalPhoneNumber), _professionalDiscoveryInputPhone);

            if (!MediaQueries.IsMobile)
            {
                // On desktop the scroller receives an action that calls Toggle(false) on the
                // cascaded Collapsible.
                List<ErrorScrollerAction>? onInErrorScrollerActions = new()
                {
                    new ErrorScrollerAction
                    {
                        Action = async () =>
                        {
                            await Collapsible!.Toggle(false);
                        }
                    }
                };
                // The registration is keyed by the component name, with the action list and no
                // element reference.
                ErrorScrollerHandle.Register(
                    EditContext,
                    onInErrorScrollerActions,
                    default(ElementReference?),
                    null,
                    nameof(ContactInformations));
            }
            else
            {
                // On mobile the scroller gets a CSS attribute selector instead of actions, for
                // example [data-navmenumobilebody='navmenumobile_<id>'], where <id> is whatever
                // InputHelper.CreateId returns for the component name.
                string selector =
                    "[data-navmenumobilebody='navmenumobile_" +
                    InputHelper.CreateId(nameof(ContactInformations)) +
                    "']";
                
                    ErrorScrollerHandle.Register(
                        EditContext,
                        querySelector: selector
                    );
                
            }
        }
    }

    /// <summary>
    /// Runs from the mobile LoadingButton through the LoadingButtonEvents attribute: it validates
    /// first and only saves a valid form.
    /// </summary>
    public async Task SaveViewAsync()
    {
        if (!(await ViewModel.ValidateForm()))
        {
            // Gathers the view model's field errors into a count and the last message, using
            // PersonalInformation's localizer.
            FieldErrorHelper.HandleFieldErrors<PersonalInformation>(ViewModel,
                                                                    PersonalInformationLoc,
                                                                    nameof(PersonalInformation.SingleFieldInError),
                                                                    out var errorCount, out var lastMessage);

            await ErrorScrollerHandle.FocusInErrorInput();

            //Msg détaillé : { Message d'erreur }. / { N° champs en erreur } erreurs détectées :  { ici les 3 erreurs}
            string errorMessage = errorCount == 1
                ? lastMessage
                : PersonalInformationLoc["ErrorsDetectedErrorMessageText"];

            //Titre : Modifications non sauvées / Enregistrement impossible
            string errorTitle = MediaQueries.IsMobile
                ? PersonalInformationLoc["NotSaveWarningTitleMobile"]
                : PersonalInformationLoc["NotSaveWarningTitle"];

            // The early return after reporting keeps an invalid form from reaching SaveAsync.
            await ErrorsService.OnViewModelError(new ErrorReturn
            {
                HasErrors = true,
                ErrorTitle = errorTitle,
                ErrorMessage = errorMessage,
            });
            return;
        }

        if (await ViewModel.SaveAsync())
        {
            // The saved modal only appears when SaveAsync reports success, with the options set in
            // OnInitialized and the content the mobile page passes.
            await ModalService.ShowModal(SavedModalContent!, SavedModalOptions!);
        }
    }

    /// <summary>
    /// Resets the view model before closing the mobile menu, so the menu closes on restored values;
    /// the mobile reset button calls this.
    /// </summary>
    public async Task DiscardChangeAndCloseAsync()
    {
        await DiscardChangeAsync();

        await NavMenuMobileHandle.CloseMenu();
    }

    /// <summary>
    /// Discards pending edits by resetting the view model and leaves the menu as it is.
    /// </summary>
    public async Task DiscardChangeAsync()
    {
        await ViewModel.Reset();
    }

    /// <summary>
    /// Raised whenever the view model raises its own save events; these are the event names given
    /// to LoadingButtonEvents.
    /// </summary>
    public event Action? SaveStart;
    public event Action? SaveEnd;
    private void ViewModel_SaveStart() => SaveStart?.Invoke();
    private void ViewModel_SaveEnd() => SaveEnd?.Invoke();
    /// <summary>
    /// Opens a localized information modal with the title from Modification and the text from
    /// ModificationCellPhoneNumberInfoTooltipText.
    /// </summary>
    private async Task ShowCellPhoneModal()
    {
        await ModalService.ShowInformationModal(
            Loc["Modification"],
            Loc["ModificationCellPhoneNumberInfoTooltipText"]);
    }

    /// <summary>
    /// Mirrors OnInitialized: the component is only removed from LoadingButtonManager on mobile,
    /// where it was set up, so both calls depend on IsMobile giving the same answer at both times.
    /// </summary>
    protected override void DisposeManagedResources()
    {
        if (MediaQueries.IsMobile)
            LoadingButtonManager.DisposeComponent(this);
    }

    /// <summary>
    /// The breadcrumb URL comes from ContactId and is wrapped in an already completed task because
    /// it is computed synchronously.
    /// </summary>
    public Task<string> Url => Task.FromResult(ViewModels.ViewModel.PersonalInformationViewModel.ViewUrl(ContactId));
    public Task<string> Title => Task.FromResult(PersonalInformationLoc["DefaultBreadcrumbTitle"].Value);
    /// <summary>
    /// Yields the Users page and then the Home page, in that order, as the only allowed breadcrumb
    /// parents.
    /// </summary>
    public IEnumerable<string> AllowedAncestorUrls
    {
        get
        {
            yield return PageUrls.Users;
            yield return PageUrls.Home;
        }
    }

    /// <summary>
    /// The read-only branch uses sequence numbers 0 to 11 and the form branch uses 12 to 14, so the
    /// diff never matches elements from one mode against the other.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ViewModel.Readonly)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", ReadonlyAlignmentDirectionClass + " ctn");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "flex-row");
            builder.AddMarkupContent(4, "<div class=\"material-icons\">contact_phone</div>");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "flex-col");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "text");
            // A null, empty or whitespace-only number falls back to the localized
            // NoProfessionalPhoneNumber text.
            builder.AddContent(9, string.IsNullOrWhiteSpace(ViewModel.ProfessionalPhoneNumber)
                ? Loc["NoProfessionalPhoneNumber"].Value
                : ViewModel.ProfessionalPhoneNumber);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // On mobile a vertical Spacer2 is placed inside the outer div, after the phone row.
            if (MediaQueries.IsMobile)
            {
                builder.OpenComponent<Spacer2>(10);
                builder.AddAttribute(11, "Vertical", true);
                builder.CloseComponent();
            }

            builder.CloseElement();
            return;
        }

        builder.OpenComponent<EditForm>(12);
        builder.AddAttribute(13, "Model", ViewModel);
        // The lambda ignores the EditContext argument and returns BuildFormContent, which reads
        // the context through the EditContext property instead.
        builder.AddAttribute(14, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
        builder.CloseComponent();
    }

    private void BuildFormContent(RenderTreeBuilder builder)
    {
        // Whatever this component passes to ValueChanged becomes EditContext, and through the
        // setter it also becomes ViewModel.EditContext.
        builder.OpenComponent<ReverseCascadingEditContext>(15);
        builder.AddAttribute(16, "Value", EditContext);
        builder.AddAttribute(17, "ValueChanged",
            EventCallback.Factory.Create<EditContext>(this, value => { EditContext = value; }));
        builder.AddAttribute(18, "ValueExpression", (Expression<Func<EditContext>>)(() => EditContext));
        builder.CloseComponent();

        builder.OpenComponent<DataAnnotationsValidator>(20);
        builder.CloseComponent();

        // Checks ProfessionalPhoneNumber as a phone number that is not a mobile one. It receives
        // the dictionary instance itself, so the entry added in OnAfterRender is visible to it
        // afterwards.
        builder.OpenComponent<PhoneValidator>(22);
        builder.AddAttribute(23, "NewPhoneFieldName", nameof(ViewModel.ProfessionalPhoneNumber));
        builder.AddAttribute(24, "PairedFieldsName", _phoneValidatorFields);
        builder.AddAttribute(25, "IsMobilePhone", false);
        builder.CloseComponent();

        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "contact-Informations");

        // Civilité
        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "civility-choice");
        builder.AddAttribute(31, "data-tutorial", "changeCivility");
        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "flex-col");

        builder.OpenComponent<InputRadioGroup<string>>(34);
        // The group name follows the current value: Civility "MME" gives "MME_Active", and a null
        // Civility gives "_Active".
        builder.AddAttribute(35, "Name", ViewModel.Civility + "_Active");
        builder.AddAttribute(36, "Value", ViewModel.Civility);
        builder.AddAttribute(37, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => { ViewModel.Civility = value; }));
        builder.AddAttribute(38, "ValueExpression", (Expression<Func<string>>)(() => ViewModel.Civility));
        builder.AddAttribute(39, "ChildContent", (RenderFragment)(radioBuilder =>
        {
            radioBuilder.OpenElement(40, "div");
            radioBuilder.AddAttribute(41, "class", "flex-row");

            radioBuilder.OpenComponent<DiscoveryInputRadio<string>>(42);
            radioBuilder.AddAttribute(43, "Id", InputHelper.CreateId(nameof(ViewModel.Civility), "M"));
            radioBuilder.AddAttribute(44, "Label", "M.");
            radioBuilder.AddAttribute(45, "Value", "M");
            radioBuilder.CloseComponent();

            radioBuilder.OpenComponent<DiscoveryInputRadio<string>>(47);
            radioBuilder.AddAttribute(48, "Id", InputHelper.CreateId(nameof(ViewModel.Civility), "Mme"));
            radioBuilder.AddAttribute(49, "Label", "Mme");
            // The label shown is "Mme" while the stored value is "MME"; the value is what ends up
            // in ViewModel.Civility.
            radioBuilder.AddAttribute(50, "Value", "MME");
            radioBuilder.CloseComponent();

            radioBuilder.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<ValidationMessage<string>>(52);
        builder.AddAttribute(53, "For", (Expression<Func<string>>)(() => ViewModel.Civility));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(55, "div");
        builder.AddAttribute(56, "class", "input-ctn");

        // Nom
        builder.OpenElement(57, "div");
        builder.AddAttribute(58, "class", "v-align-top " + InputTextDimensionClass);
        builder.OpenComponent<DiscoveryInputText>(59);
        builder.AddAttribute(60, "Id", InputHelper.CreateId(nameof(ViewModel.LastName)));
        // The " *" added to the label marks a required field, in line with the MandatoryField note
        // in the mobile footer.
        builder.AddAttribute(61, "Label", Loc["LastName"] + " *");
        builder.AddAttribute(62, "Value", ViewModel.LastName);
        builder.AddAttribute(63, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => { ViewModel.LastName = value; }));
        builder.AddAttribute(64, "ValueExpression", (Expression<Func<string>>)(() => ViewModel.LastName));
        builder.CloseComponent();
        builder.OpenComponent<ValidationMessage<string>>(66);
        builder.AddAttribute(67, "For", (Expression<Func<string>>)(() => ViewModel.LastName));
        builder.CloseComponent();
        builder.CloseElement();

        // Prénom
        builder.OpenElement(69, "div");
        builder.AddAttribute(70, "class", "v-align-top " + InputTextDimensionClass);
        builder.OpenComponent<DiscoveryInputText>(71);
        builder.AddAttribute(72, "Id", InputHelper.CreateId(nameof(ViewModel.FirstName)));
        builder.AddAttribute(73, "Label", Loc["FirstName"] + " *");
        builder.AddAttribute(74, "Value", ViewModel.FirstName);
        builder.AddAttribute(75, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => { ViewModel.FirstName = value; }));
        builder.AddAttribute(76, "ValueExpression", (Expression<Func<string>>)(() => ViewModel.FirstName));
        builder.CloseComponent();
        builder.OpenComponent<ValidationMessage<string>>(78);
        builder.AddAttribute(79, "For", (Expression<Func<string>>)(() => ViewModel.FirstName));
        builder.CloseComponent();
        builder.CloseElement();

        // Téléphone professionnel
        builder.OpenElement(81, "div");
        builder.AddAttribute(82, "class", "v-align-top " + InputTextDimensionClass);
        builder.OpenComponent<DiscoveryInputPhone>(83);
        builder.AddAttribute(84, "Id", InputHelper.CreateId(nameof(ViewModel.ProfessionalPhoneNumber)));
        builder.AddAttribute(85, "Label", Loc["ProfessionalPhoneNumber"] + " *");
        builder.AddAttribute(86, "Value", ViewModel.ProfessionalPhoneNumber);
        builder.AddAttribute(87, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => { ViewModel.ProfessionalPhoneNumber = value; }));
        builder.AddAttribute(88, "ValueExpression", (Expression<Func<string>>)(() => ViewModel.ProfessionalPhoneNumber));
        // The captured instance is what OnAfterRender stores in _phoneValidatorFields; without it
        // the dictionary would hold null.
        builder.AddComponentReferenceCapture(89, reference => _professionalDiscoveryInputPhone = (DiscoveryInputPhone)reference);
        builder.CloseComponent();
        builder.OpenComponent<ValidationMessage<string>>(91);
        builder.AddAttribute(92, "For", (Expression<Func<string>>)(() => ViewModel.ProfessionalPhoneNumber));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        // Only mobile renders the save and reset buttons, which is why the LoadingButtonManager
        // setup is limited to mobile.
        if (MediaQueries.IsMobile)
        {
            builder.OpenElement(93, "div");
            builder.AddAttribute(94, "class", "mobile-footer");

            builder.OpenElement(95, "div");
            builder.AddAttribute(96, "class", "mandatory-field");
            builder.AddContent(97, PersonalInformationLoc["MandatoryField"].Value);
            builder.CloseElement();

            // No click handler is set here; the LoadingButtonEvents attribute links this id to
            // SaveViewAsync. The button is disabled whenever CanSave returns false.
            builder.OpenComponent<LoadingButton>(99);
            builder.AddAttribute(100, "Text", PersonalInformationLoc["SaveButtonText"].Value);
            builder.AddAttribute(101, "LoadingText", PersonalInformationLoc["SaveButtonLoadingText"].Value);
            builder.AddAttribute(102, "Id", SaveLoadingButtonId);
            builder.AddAttribute(103, "disabled", !ViewModel.CanSave());
            builder.CloseComponent();

            builder.OpenComponent<Privivan.Blazor.Components.CallToAction.CallToAction>(105);
            builder.AddAttribute(106, "CtaStyle", (CtaStyle?)CtaStyle.Tertiary);
            builder.AddAttribute(107, "CtaType", CtaType.Button);
            builder.AddAttribute(108, "CtaSize", CtaSize.Medium);
            builder.AddAttribute(109, "CtaText", PersonalInformationLoc["ResetButtonText"].Value);
            // The reset button discards edits and closes the menu, and it shares the save button's
            // CanSave condition.
            builder.AddAttribute(110, "OnClick", EventCallback.Factory.Create(this, DiscardChangeAndCloseAsync));
            builder.AddAttribute(111, "disabled", !ViewModel.CanSave());
            builder.CloseComponent();

            builder.OpenComponent<Spacer6>(113);
            builder.AddAttribute(114, "Vertical", true);
            builder.CloseComponent();

            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
