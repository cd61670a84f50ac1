/*
 * Renders a modal form that collects a reason and a phone number for a software or service
 * request. It also gives the hosting modal save, validate and reset operations to call.
 * OnParametersSet hands the software model to the view model and chooses the intro text and the
 * list of selectable reasons. The form edits the view model directly. The phone input is captured
 * by reference and registered with the phone validator after the first render. After each render,
 * cached values are compared to detect edits, refresh the modal and clear stale validation.
 * ValidateFormAsync checks the signed-in user's name before validating, and
 * SaveManageSoftwareAsync passes the view model's outcome back as a modal result.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Modals;
using Discovery.Client.Extensions;
using Discovery.ViewModels.Forms;
using Discovery.ViewModels.ViewModel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Discovery.Client.Components.LicensesServices;

public class ManageSoftwareModal : ViewBase<IManageSoftwareViewModel, ManageSoftwareModel>
{

    #region Injects

    [Inject] IStringLocalizer<ManageSoftwareModal> Loc { get; set; }
    [Inject] IUserService UserService { get; set; }
    [Inject] IModalService ModalService { get; set; }
    [Inject] IJSRuntime JSRuntime { get; set; }

    #endregion
    #region Paramaters

    [Parameter]
    public SoftwaresAndServicesModel SoftwaresAndServicesModel { get; set; }

    [Parameter]
    public string ManageSoftwareChoice { get; set; }

    [CascadingParameter] Modal Modal { get; set; }

    #endregion
    #region Properties

    private string PhoneNumber { get; set; }

    /// <summary>
    /// Phone number as of the last change check in OnAfterRender; compared with the view model to
    /// detect edits.
    /// </summary>
    private string PhoneNumberCache { get; set; }

    /// <summary>
    /// Reason as of the last change check in OnAfterRender; compared with the view model to detect
    /// edits.
    /// </summary>
    private string MotifCache { get; set; }

    /// <summary>
    /// Intro sentence naming whom to contact, chosen in OnParametersSet.
    /// </summary>
    private string ContentContact { get; set; }

    /// <summary>
    /// Localized reason part of the intro. It uses the generic key when no choice is preset,
    /// otherwise a key built from the choice.
    /// </summary>
    private string ContentMotif { get; set; }

    /// <summary>
    /// Binding target for the reason select: writes through to the view model and requests a
    /// re-render, so the next OnAfterRender sees the change.
    /// </summary>
    private string Motif
    {
        get => ViewModel.Motif;
        set
        {
            ViewModel.Motif = value; // Met à jour la propriété
            StateHasChanged();
        }
    }

    #endregion
    #region Fields

    /// <summary>
    /// Maps the view model's phone field name to the captured phone input and is passed to
    /// PhoneValidator as its paired fields. It is filled after the first render, because the input
    /// reference only exists once rendering has happened.
    /// </summary>
    private readonly Dictionary<string, Inputs.DiscoveryInputPhone> _phoneValidatorFields = new();

    private EditForm _editForm;

    private Inputs.DiscoveryInputPhone _discoveryInputPhone;
    private Dictionary<string, string> _manageSoftwareChoiceDictionary;
    private DotNetObjectReference<IModalService> _modalServiceRef;
    #endregion
    #region Overrides

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);
        if (firstRender)
        {
            _phoneValidatorFields.Add(nameof(ViewModel.PhoneNumber), _discoveryInputPhone);
            // Seeding both caches here keeps the first render from counting as a change.
            PhoneNumberCache = ViewModel.PhoneNumber;
            MotifCache = ViewModel.Motif;
        }

        // Refreshes the modal and drops earlier messages only when reason or phone changed since the
        // last render (not on the render that shows the messages); one refresh per change.
        if (MotifCache != ViewModel.Motif || PhoneNumberCache != ViewModel.PhoneNumber)
        {
            Modal.Refresh();
            PhoneNumberCache = ViewModel.PhoneNumber;
            MotifCache = ViewModel.Motif;
            _editForm.EditContext.ResetValidation();
        }

        // When a choice is preset, the reason select is not rendered, so the reason is forced to
        // that choice after every render.
        if(!string.IsNullOrEmpty(ManageSoftwareChoice))
        {
            ViewModel.Motif = ManageSoftwareChoice;
        }
    }

    private Dictionary<string, string> _terminateContractReasons;

    protected override void OnParametersSet()
    {
        if (SoftwaresAndServicesModel != null)
        {
            // "ContactPrivivan" only when both RvdEmail and EcEmail are empty; one address is
            // enough for "ContactRvd".
            ContentContact = (string.IsNullOrEmpty(SoftwaresAndServicesModel.RvdEmail) && string.IsNullOrEmpty(SoftwaresAndServicesModel.EcEmail)) ? Loc["ContactPrivivan"] : Loc["ContactRvd"];
            // For a preset choice X the key is "ContactMotif_X"; with none, the generic
            // "ContactMotif" text is used.
            ContentMotif = string.IsNullOrEmpty(ManageSoftwareChoice) ? Loc["ContactMotif"] : Loc[$"ContactMotif_{ManageSoftwareChoice}"];

            ViewModel.SoftwaresAndServicesModel = SoftwaresAndServicesModel;

            // These enum members never appear in the reason list. The folder-access option is also
            // dropped when expired folder information cannot be obtained for this model.
            List<string> exceptList = new() { "StandardWithDateLimit", "StandardWithMLimit", "StandardWithXUsers",
                                              "RemoveRvdDate", "RemoveDesktopMobility" };
            if (SoftwaresAndServicesHelper.CanGetExpiredFolderInformation(SoftwaresAndServicesModel) == false)
            {
                exceptList.Add("RemoveGlobalFolderAccessClosedCustomer");
            }
            _manageSoftwareChoiceDictionary = Helpers.FilterHelper.EnumToFilterDictionary<ManageSoftwareChoiceEnum>(this, false, null, exceptList.ToArray());
            _terminateContractReasons = Helpers.FilterHelper.EnumToFilterDictionary<TerminateContractReason>(this, false);
        }

        base.OnParametersSet();
    }

    /// <summary>
    /// Builds the intro paragraph, then an EditForm over the view model with data-annotation and
    /// phone validation, an optional reason select, the phone input, and a mandatory-fields footer.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "manage-software-modal");
        builder.AddAttribute(2, "b-9gn661sfd1");
        builder.OpenElement(3, "p");
        builder.AddAttribute(4, "b-9gn661sfd1");
        builder.AddContent(5, Loc["Content"].Value);
        builder.AddContent(6, " ");
        builder.AddContent(7, ContentContact);
        builder.AddContent(8, " ");
        builder.AddContent(9, ContentMotif);
        builder.CloseElement();

        builder.OpenComponent<Spacers.Spacer2>(11);
        builder.AddAttribute(12, "Vertical", true);
        builder.CloseComponent();

        builder.OpenComponent<EditForm>(14);
        builder.AddAttribute(15, "Model", (object)ViewModel);
        // The EditContext argument is not used here; validation goes through the captured
        // _editForm instead.
        builder.AddAttribute(16, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
        {
            formBuilder.OpenComponent<DataAnnotationsValidator>(17);
            formBuilder.CloseComponent();

            formBuilder.OpenComponent<Inputs.PhoneValidator>(19);
            formBuilder.AddAttribute(20, "NewPhoneFieldName", nameof(ViewModel.PhoneNumber));
            formBuilder.AddAttribute(21, "PairedFieldsName", _phoneValidatorFields);
            formBuilder.CloseComponent();

            if (string.IsNullOrEmpty(ManageSoftwareChoice))
            {
                formBuilder.OpenElement(22, "div");
                formBuilder.AddAttribute(23, "b-9gn661sfd1");
                formBuilder.OpenComponent<Inputs.DiscoveryInputSelect>(24);
                formBuilder.AddAttribute(25, "Data", (IReadOnlyDictionary<string, string>)_manageSoftwareChoiceDictionary);
                formBuilder.AddAttribute(26, "placeholder", Loc["Motif"].Value);
                formBuilder.AddAttribute(27, "SkipCssOverflow", true);
                formBuilder.AddAttribute(28, "class", "standard");
                formBuilder.AddAttribute(29, "Value", Motif);
                // Binding through the Motif property rather than the view model directly means
                // each selection also triggers StateHasChanged.
                formBuilder.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Motif = value));
                formBuilder.AddAttribute(31, "ValueExpression", (Expression<Func<string>>)(() => Motif));
                formBuilder.CloseComponent();

                formBuilder.OpenComponent<ValidationMessage<string>>(33);
                formBuilder.AddAttribute(34, "For", (Expression<Func<string>>)(() => ViewModel.Motif));
                formBuilder.CloseComponent();
                formBuilder.CloseElement();

                formBuilder.OpenComponent<Spacers.Spacer2>(36);
                formBuilder.AddAttribute(37, "Vertical", true);
                formBuilder.CloseComponent();
            }

            formBuilder.OpenElement(38, "div");
            formBuilder.AddAttribute(39, "b-9gn661sfd1");
            formBuilder.OpenComponent<Inputs.DiscoveryInputPhone>(40);
            formBuilder.AddAttribute(41, "Id", Inputs.Helper.InputHelper.CreateId(nameof(ViewModel.PhoneNumber), null));
            formBuilder.AddAttribute(42, "Label", Loc["PhoneNumber"].Value);
            formBuilder.AddAttribute(43, "SkipCssOverflow", true);
            formBuilder.AddAttribute(44, "Value", ViewModel.PhoneNumber);
            formBuilder.AddAttribute(45, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ViewModel.PhoneNumber = value));
            formBuilder.AddAttribute(46, "ValueExpression", (Expression<Func<string>>)(() => ViewModel.PhoneNumber));
            // Captures the phone input instance that OnAfterRender registers with the phone
            // validator.
            formBuilder.AddComponentReferenceCapture(47, value => _discoveryInputPhone = (Inputs.DiscoveryInputPhone)value);
            formBuilder.CloseComponent();

            formBuilder.OpenComponent<ValidationMessage<string>>(49);
            formBuilder.AddAttribute(50, "For", (Expression<Func<string>>)(() => ViewModel.PhoneNumber));
            formBuilder.CloseComponent();
            formBuilder.CloseElement();

            formBuilder.OpenElement(52, "div");
            formBuilder.AddAttribute(53, "class", "mobile-footer");
            formBuilder.AddAttribute(54, "b-9gn661sfd1");
            formBuilder.OpenElement(55, "div");
            formBuilder.AddAttribute(56, "class", "mandatory-field");
            formBuilder.AddAttribute(57, "b-9gn661sfd1");
            formBuilder.AddContent(58, Loc["MandatoryFields"].Value);
            formBuilder.CloseElement();
            formBuilder.CloseElement();
        }));
        // Captured so OnAfterRender and ValidateFormAsync can reach the form's EditContext.
        builder.AddComponentReferenceCapture(59, value => _editForm = (EditForm)value);
        builder.CloseComponent();
        builder.CloseElement();
    }

    #endregion

    #region Functions

    /// <summary>
    /// A false result from SaveAsync is returned inside ModalBoolResult rather than raised as an
    /// error.
    /// </summary>
    public async Task<IModalResult> SaveManageSoftwareAsync()
    {
        bool isSaved = await ViewModel.SaveAsync();
        return new ModalBoolResult(isSaved);
    }

    public async Task<bool> ValidateFormAsync()
    {
        // A missing first or last name on the signed-in user blocks the request. A warning links
        // to the personal information page, the form is not validated, and false is returned.
        if (string.IsNullOrEmpty(UserService.AuthentifiedUser.FirstName) || string.IsNullOrEmpty(UserService.AuthentifiedUser.LastName))
        {
            // Hands JavaScript a .NET reference to the modal service through the global
            // setModalService function before the warning is shown, using the synchronous
            // in-process runtime.
            _modalServiceRef = DotNetObjectReference.Create(ModalService);
            (JSRuntime as IJSInProcessRuntime).InvokeVoid("setModalService", _modalServiceRef);
            await ModalService.ShowWarningModal(
                Loc["ErrorTitle"],
                string.Format(Loc["NameUnsetErrorMessage"], PageUrls.PersonalInformationsInfos)
            );

            return false;
        }

        bool isFormValid = await _editForm.EditContext.ValidateAsync();
        // Re-renders so the validation messages produced above become visible.
        StateHasChanged();
        return isFormValid;
    }

    public void Reset() => ViewModel.Reset();

    #endregion
}
