/*
 * Renders a modal form where the user picks how to manage a software subscription and gives a
 * phone number, then validates it and saves it through the view model. OnParametersSet builds the
 * choice and termination-reason lists from enums when a software model is supplied.
 * BuildRenderTree lays out the form and captures the EditForm and phone input, so OnAfterRender
 * can register the phone field with PhoneValidator and refresh the modal when inputs change.
 * ValidateFormAsync uses the captured EditForm, which exists only after the first render.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.LicensesServices;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Extensions;
using Discovery.Client.Helpers;
using Discovery.ViewModels.Forms;
using Discovery.ViewModels.ViewModel;
using Privivan.Common.Paginate;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Microsoft.JSInterop.Implementation;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.CustomerManagement
{
    public class CustomerManageSoftwareModalContent : ViewBase<IManageSoftwareViewModel, ManageSoftwareModel>
    {
        private const string CssScope = "b-0rij34mrze";

        /// <summary>
        /// Maps the phone field name to its input component and is handed to PhoneValidator as
        /// PairedFieldsName. The entry is added after the first render, into the same dictionary
        /// instance the validator already holds.
        /// </summary>
        private readonly Dictionary<string, DiscoveryInputPhone> _phoneValidatorFields = new();
        private EditForm _editForm;
        private DiscoveryInputPhone _discoveryInputPhone;
        /// <summary>
        /// Choice keys and labels for the motif select. It stays null until OnParametersSet
        /// receives a non-null SoftwaresAndServicesModel.
        /// </summary>
        private Dictionary<string, string> _manageSoftwareChoiceDictionary;
        private DotNetObjectReference<IModalService> _modalServiceRef;
        /// <summary>
        /// Together with a configuration check, gates the termination reason and comment inputs. It
        /// is cleared whenever the motif changes and on Reset.
        /// </summary>
        private bool _showTerminateContractReason;
        private Dictionary<string, string> _terminateContractReasons;

        [Inject]
        private IStringLocalizer<CustomerManageSoftwareModalContent> Loc { get; set; }

        [Inject]
        private IUserService UserService { get; set; }
        [Inject]
        private IModalService ModalService { get; set; }
        [Inject]
        private IJSRuntime JSRuntime { get; set; }
        [Inject]
        private IConfiguration Configuration { get; set; }

        [Parameter] public SoftwaresAndServicesModel SoftwaresAndServicesModel { get; set; }

        [Parameter] public string ManageSoftwareChoice { get; set; }

        [CascadingParameter] private Modal Modal { get; set; }

        private string PhoneNumber { get; set; }

        /// <summary>
        /// PhoneNumberCache and MotifCache hold the values seen at the last render, so
        /// OnAfterRender can detect edits.
        /// </summary>
        private string PhoneNumberCache { get; set; }

        private string MotifCache { get; set; }
        private string ContentContact { get; set; }
        private string ContentMotif { get; set; }

        /// <summary>
        /// Binding target for the motif select. Setting it hides the termination block and forces
        /// an immediate re-render.
        /// </summary>
        private string Motif
        {
            get => ViewModel.Motif;
            set
            {
                ViewModel.Motif = value;
                _showTerminateContractReason = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Runs after each render, so the component references captured in BuildRenderTree are
        /// already set.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            if (firstRender)
            {
                // _discoveryInputPhone is only assigned by the reference capture during the first
                // render, so registration has to wait until now. Dictionary.Add would throw on a
                // second call, but the firstRender guard prevents that.
                _phoneValidatorFields.Add(nameof(ViewModel.PhoneNumber), _discoveryInputPhone);
                PhoneNumberCache = ViewModel.PhoneNumber;
                MotifCache = ViewModel.Motif;
            }

            // Refreshes the hosting modal and drops earlier messages only when the reason or phone
            // actually changed since the last render. On the first render the caches were just set,
            // so this is skipped.
            if (MotifCache != ViewModel.Motif || PhoneNumberCache != ViewModel.PhoneNumber)
            {
                Modal.Refresh();
                PhoneNumberCache = ViewModel.PhoneNumber;
                MotifCache = ViewModel.Motif;
                // Clears validation messages produced for the previous values.
                _editForm.EditContext.ResetValidation();
            }

            // When a choice is passed in, the select is not rendered and the view model's Motif is
            // forced to that choice after every render. This bypasses the Motif setter, so no
            // re-render follows, and the cache mismatch is only picked up at a later render.
            if (!string.IsNullOrEmpty(ManageSoftwareChoice))
            {
                ViewModel.Motif = ManageSoftwareChoice;
            }
        }

        protected override void OnParametersSet()
        {
            if (SoftwaresAndServicesModel != null)
            {
                ContentContact = Loc["ContactPrivivan"];
                ContentMotif = Loc["ContactMotif"];
                ViewModel.SoftwaresAndServicesModel = SoftwaresAndServicesModel;
                // Keys removed from the choice list. "later" is also removed when the helper
                // reports that expired-folder information can't be obtained, which gives six
                // exclusions.
                var choiceToExclude = new List<string>()
                    { "future", "reactivation", "mutation", "earlier", "termination" };
                if (!SoftwaresAndServicesHelper.CanGetExpiredFolderInformation(SoftwaresAndServicesModel))
                    choiceToExclude.Add("later");

                // Builds key/label pairs from ManageSoftwareChoiceEnum, minus the excluded keys.
                _manageSoftwareChoiceDictionary =
                    FilterHelper.EnumToFilterDictionary<ManageSoftwareChoiceEnum>(this, false, null,
                        choiceToExclude.ToArray());

                _terminateContractReasons =
                    FilterHelper.EnumToFilterDictionary<TerminateContractReason>(this, false, null, null);
            }

            base.OnParametersSet();
        }

        /// <summary>
        /// Awaits the view model save and wraps its boolean outcome in a ModalBoolResult for the
        /// modal.
        /// </summary>
        public async Task<IModalResult> SaveCustomerManageSoftwareAsync()
        {
            return new ModalBoolResult(await ViewModel.SaveAsync());
        }

        /// <summary>
        /// Returns false without validating the form when the signed-in user lacks a first or last
        /// name. Otherwise it returns the EditForm validation result.
        /// </summary>
        public async Task<bool> ValidateFormAsync()
        {

            if (string.IsNullOrEmpty(UserService.AuthentifiedUser.FirstName) ||
                string.IsNullOrEmpty(UserService.AuthentifiedUser.LastName))
            {
                // Creates a reference to the modal service and passes it to the JavaScript
                // function setModalService through the in-process runtime before the warning is
                // shown. The warning text is formatted with the personal information page URL.
                _modalServiceRef = DotNetObjectReference.Create(ModalService);
                (JSRuntime as IJSInProcessRuntime)!.InvokeVoid("setModalService", _modalServiceRef);
                await ModalService.ShowWarningModal(Loc["ErrorTitle"], string.Format(Loc["NameUnsetErrorMessage"], PageUrls.PersonalInformationsInfos));
                return false;

            }
            // Runs every validator attached to the edit context, DataAnnotationsValidator and
            // PhoneValidator included. StateHasChanged then redraws the messages.
            var res = await _editForm.EditContext.ValidateAsync();
            StateHasChanged();
            return res;
        }

        public void Reset()
        {
            ViewModel.Reset();
            _showTerminateContractReason = false;
        }

        /// <summary>
        /// Sequence numbers are fixed literals so the renderer can match elements across renders.
        /// BuildFormContent continues the series from 17 to 84, and 85 is the reference capture.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "manage-software-modal");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "p");
            builder.AddAttribute(4, CssScope);
            builder.AddContent(5, Loc["Content"].Value);
            builder.AddContent(6, " ");
            builder.AddContent(7, ContentContact);
            builder.AddContent(8, " ");
            builder.AddContent(9, ContentMotif);
            builder.CloseElement();
            builder.AddMarkupContent(10, "\n    ");
            AddVerticalSpacer(builder, 11);
            builder.AddMarkupContent(13, "\n    ");
            builder.OpenComponent<EditForm>(14);
            builder.AddAttribute(15, "Model", ViewModel);
            // The lambda ignores the EditContext and returns BuildFormContent as the form's child
            // content.
            builder.AddAttribute(16, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
            builder.AddComponentReferenceCapture(85, value => _editForm = (EditForm)value);
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void BuildFormContent(RenderTreeBuilder form)
        {
            form.OpenComponent<DataAnnotationsValidator>(17);
            form.CloseComponent();
            form.AddMarkupContent(18, "\n        ");
            form.OpenComponent<PhoneValidator>(19);
            form.AddAttribute(20, "NewPhoneFieldName", nameof(ViewModel.PhoneNumber));
            form.AddAttribute(21, "PairedFieldsName", _phoneValidatorFields);
            form.CloseComponent();

            // The motif select appears only when no choice was given as a parameter.
            if (string.IsNullOrEmpty(ManageSoftwareChoice))
            {
                form.OpenElement(22, "div");
                form.AddAttribute(23, CssScope);
                form.OpenComponent<DiscoveryInputSelect>(24);
                form.AddAttribute(25, "Data", (IReadOnlyDictionary<string, string>)_manageSoftwareChoiceDictionary);
                form.AddAttribute(26, "placeHolder", Loc["Motif"].Value);
                form.AddAttribute(27, "SkipCssOverflow", true);
                form.AddAttribute(28, "class", "standard");
                form.AddAttribute(29, "Value", Motif);
                // Routes changes through the Motif setter, so picking a motif also hides the
                // termination block.
                form.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Motif = value));
                form.AddAttribute(31, "ValueExpression", (Expression<Func<string>>)(() => Motif));
                form.CloseComponent();
                form.AddMarkupContent(32, "\n                ");
                AddValidationMessage(form, 33, () => ViewModel.Motif);
                form.CloseElement();
                form.AddMarkupContent(35, "\n            ");
                AddVerticalSpacer(form, 36);
            }

            form.OpenElement(38, "div");
            form.AddAttribute(39, CssScope);
            form.OpenComponent<DiscoveryInputPhone>(40);
            form.AddAttribute(41, "Id", InputHelper.CreateId(nameof(ViewModel.PhoneNumber), null));
            form.AddAttribute(42, "Label", Loc["PhoneNumber"].Value);
            form.AddAttribute(43, "SkipCssOverflow", true);
            form.AddAttribute(44, "Value", ViewModel.PhoneNumber);
            form.AddAttribute(45, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ViewModel.PhoneNumber = value));
            form.AddAttribute(46, "ValueExpression", (Expression<Func<string>>)(() => ViewModel.PhoneNumber));
            // Captures the phone input that OnAfterRender registers for PhoneValidator.
            form.AddComponentReferenceCapture(47, value => _discoveryInputPhone = (DiscoveryInputPhone)value);
            form.CloseComponent();
            form.AddMarkupContent(48, "\n            ");
            AddValidationMessage(form, 49, () => ViewModel.PhoneNumber);
            form.CloseElement();

            // Both the configuration check for TerminateContractReason and
            // _showTerminateContractReason must be true.
            if (DeliveryHelper.CanDisplayCode(BatchSets.TerminateContractReason, Configuration, null) && _showTerminateContractReason)
            {
                AddVerticalSpacer(form, 51);
                form.AddMarkupContent(53, "\n                ");
                form.OpenElement(54, "div");
                form.AddAttribute(55, CssScope);
                form.OpenComponent<DiscoveryInputSelect>(56);
                form.AddAttribute(57, "Data", (IReadOnlyDictionary<string, string>)_terminateContractReasons);
                form.AddAttribute(58, "placeholder", Loc["TerminateContractReason"].Value);
                form.AddAttribute(59, "SkipCssOverflow", true);
                form.AddAttribute(60, "class", "standard");
                form.AddAttribute(61, "Value", ViewModel.TerminateContractReason);
                form.AddAttribute(62, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ViewModel.TerminateContractReason = value));
                form.AddAttribute(63, "ValueExpression", (Expression<Func<string>>)(() => ViewModel.TerminateContractReason));
                form.CloseComponent();
                form.AddMarkupContent(64, "\n                    ");
                AddValidationMessage(form, 65, () => ViewModel.TerminateContractReason);
                form.CloseElement();
                form.AddMarkupContent(67, "\n                ");
                AddVerticalSpacer(form, 68);
                form.AddMarkupContent(70, "\n                ");
                form.OpenComponent<DiscoveryInputTextArea>(71);
                form.AddAttribute(72, "Height", "10rem");
                form.AddAttribute(73, "Label", Loc["Comments"].Value);
                form.AddAttribute(74, "Resizable", false);
                form.AddAttribute(75, "Value", ViewModel.TerminateContractComment);
                form.AddAttribute(76, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ViewModel.TerminateContractComment = value));
                form.AddAttribute(77, "ValueExpression", (Expression<Func<string>>)(() => ViewModel.TerminateContractComment));
                form.CloseComponent();
            }

            form.OpenElement(78, "div");
            form.AddAttribute(79, "class", "mobile-footer");
            form.AddAttribute(80, CssScope);
            form.OpenElement(81, "div");
            form.AddAttribute(82, "class", "mandatory-field");
            form.AddAttribute(83, CssScope);
            form.AddContent(84, Loc["MandatoryFields"].Value);
            form.CloseElement();
            form.CloseElement();
        }

        /// <summary>
        /// Uses two sequence numbers, sequence and sequence + 1, so each caller skips one. For
        /// example, 11 uses 11 and 12, and the next call starts at 13.
        /// </summary>
        private static void AddVerticalSpacer(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenComponent<Spacer2>(sequence);
            builder.AddAttribute(sequence + 1, "Vertical", true);
            builder.CloseComponent();
        }

        /// <summary>
        /// Binds a ValidationMessage to the field expression and also uses two sequence numbers.
        /// For example, 33 uses 33 and 34, and the next call starts at 35.
        /// </summary>
        private static void AddValidationMessage(RenderTreeBuilder builder, int sequence, Expression<Func<string>> field)
        {
            builder.OpenComponent<ValidationMessage<string>>(sequence);
            builder.AddAttribute(sequence + 1, "For", field);
            builder.CloseComponent();
        }
    }
}
