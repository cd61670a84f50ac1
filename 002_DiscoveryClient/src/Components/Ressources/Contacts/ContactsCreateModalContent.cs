/*
 * Renders a contact form as a Blazor component, building its markup by hand through
 * RenderTreeBuilder. An EditForm wraps a ContactsModel whose phone number and email are seeded
 * from the component's parameters. Validation comes from DataAnnotationsValidator and a
 * PhoneValidator. The PhoneValidator receives a dictionary that is only filled with the phone
 * input's reference after the first render. In callback mode an extra licence number field and a
 * "text" class on the description are added. Code holding a reference to this component can
 * validate it, re-render it or reset it through its public methods.
 */
using System.Linq.Expressions;
using Discovery.BusinessLogic.Models;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.Client.Components.Spacers;
using Discovery.ViewModels.Forms;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Components.Ressources.Contacts
{
    public class ContactsCreateModalContent : ComponentBase
    {
        [Inject] private IStringLocalizer<ContactsCreateModalContent> Loc { get; set; }
        [Parameter] public string PhoneNumber { get; set; }
        [Parameter] public string Email { get; set; }
        [Parameter] public string ModalText { get; set; }
        [Parameter] public bool IsCallBackModal { get; set; }

        /// <summary>
        /// Replaced by a new instance in ResetForm, so anything holding the old instance no longer
        /// sees what the user edits.
        /// </summary>
        public ContactsModel Model { get; private set; } = new ContactsModel();

        /// <summary>
        /// Handed by reference to PhoneValidator as PairedFieldsName and filled later in
        /// OnAfterRender, so during the first render the validator gets an empty dictionary.
        /// </summary>
        private readonly Dictionary<string, DiscoveryInputPhone> _phoneValidatorFields = new Dictionary<string, DiscoveryInputPhone>();

        public DateTime MinimumDate { get; set; } = DateTime.Now;
        public DateTime currentDateSet { get; set; } = DateTime.Now;
        public Dictionary<string, string> AvailableAppointments { get; set; }

        private EditForm? _editForm;
        private DiscoveryInputPhone? _phoneInput;
        private AppointmentDateValidator? _appointmentDateValidator;
        /// <summary>
        /// "text" only in callback mode; otherwise the description wrapper gets an empty class
        /// attribute.
        /// </summary>
        private string _cssClass
        {
            get
            {
                return IsCallBackModal ? "text" : string.Empty;
            }
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Copies the parameters once at initialization; later changes to PhoneNumber or Email
            // reach the model only through ResetForm.
            Model.PhoneNumber = PhoneNumber;
            Model.Email = Email;
        }

        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
                // _phoneInput is assigned by the reference capture while the first render is
                // applied, so it is available here. The firstRender guard keeps Dictionary.Add
                // from throwing on the duplicate key in later renders.
                _phoneValidatorFields.Add("PhoneNumber", _phoneInput);
            }
        }

        public async Task<bool> ValidateFormAsync()
        {
            // Depends on _editForm, which is set only once the form has rendered; calling this
            // before the first render dereferences null.
            bool isValid = await _editForm.EditContext.ValidateAsync();

            // Re-renders so that validation messages produced by the call above appear.
            StateHasChanged();

            return isValid;
        }

        public void Refresh()
        {
            StateHasChanged();
        }

        public void ResetForm()
        {
            // Giving EditForm a different Model object makes it build a fresh EditContext on the
            // next render, which drops earlier validation messages and modified-field state.
            Model = new ContactsModel();
            Model.PhoneNumber = PhoneNumber;
            Model.Email = Email;

            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddAttribute(1, "Model", Model);
            // The EditContext argument is ignored; the body is built by BuildFormContent inside
            // this fragment, so its sequence numbers start again from zero.
            builder.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder => BuildFormContent(formBuilder)));
            // Captures the EditForm instance so ValidateFormAsync can reach its EditContext.
            builder.AddComponentReferenceCapture(3, component => _editForm = (EditForm)component);
            builder.CloseComponent();
        }

        private void BuildFormContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();

            builder.OpenComponent<PhoneValidator>(1);
            builder.AddAttribute(2, "NewPhoneFieldName", "PhoneNumber");
            // Passes the same dictionary instance, so the entry added after the first render is
            // visible to the validator without passing it again.
            builder.AddAttribute(3, "PairedFieldsName", _phoneValidatorFields);
            builder.CloseComponent();

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "modal-page");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "form-items");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", _cssClass);
            builder.OpenElement(10, "span");
            builder.AddAttribute(11, "class", "description");
            // Wrapped in MarkupString, so HTML in ModalText is rendered as elements rather than
            // shown as text.
            builder.AddContent(12, new MarkupString(ModalText));
            builder.CloseElement();
            builder.CloseElement();

            // Sequence numbers jump (13, 20, 30, …) because each helper call opens its own region.
            // Each one only needs a distinct number at this level.
            AddSpacer<Spacer3>(builder, 13);

            builder.OpenComponent<DiscoveryInputPhone>(20);
            builder.AddAttribute(21, "Label", $"{Loc["PhoneNumberPlaceholder"]} *");
            builder.AddAttribute(22, "SkipCssOverflow", true);
            builder.AddAttribute(23, "Value", Model.PhoneNumber);
            builder.AddAttribute(24, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.PhoneNumber = value));
            builder.AddAttribute(25, "ValueExpression", (Expression<Func<string>>)(() => Model.PhoneNumber));
            // Feeds _phoneInput, which OnAfterRender stores under the "PhoneNumber" key that
            // PhoneValidator is told to look up via NewPhoneFieldName.
            builder.AddComponentReferenceCapture(26, component => _phoneInput = (DiscoveryInputPhone)component);
            builder.CloseComponent();

            AddValidationMessage(builder, 30, () => Model.PhoneNumber);
            AddSpacer<Spacer2>(builder, 35);

            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "text-input");
            builder.OpenComponent<DiscoveryInputText>(42);
            builder.AddAttribute(43, "Id", InputHelper.CreateId("Email", null));
            builder.AddAttribute(44, "Label", $"{Loc["EmailPlaceholder"]} *");
            builder.AddAttribute(45, "Value", Model.Email);
            builder.AddAttribute(46, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Email = value));
            builder.AddAttribute(47, "ValueExpression", (Expression<Func<string>>)(() => Model.Email));
            builder.CloseComponent();
            AddSpacer<Spacer1>(builder, 50);
            AddValidationMessage(builder, 55, () => Model.Email);
            AddSpacer<Spacer2>(builder, 60);
            builder.CloseElement();

            // The block keeps fixed sequence numbers 70–90 whether or not it renders, so the diff
            // can add or remove it without shifting the fields around it.
            if (IsCallBackModal)
            {
                builder.OpenElement(70, "div");
                builder.AddAttribute(71, "class", "text-input");
                builder.OpenComponent<DiscoveryInputText>(72);
                builder.AddAttribute(73, "Id", InputHelper.CreateId("LicenceNumber", null));
                builder.AddAttribute(74, "Label", $"{Loc["LicenceNumberPlaceholder"]}");
                // The labels of the other fields carry an asterisk; this one has none.
                builder.AddAttribute(75, "AcceptedChars", "1234567890");
                builder.AddAttribute(76, "Value", Model.LicenceNumber);
                builder.AddAttribute(77, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.LicenceNumber = value));
                builder.AddAttribute(78, "ValueExpression", (Expression<Func<string>>)(() => Model.LicenceNumber));
                builder.CloseComponent();
                AddSpacer<Spacer1>(builder, 80);
                AddValidationMessage(builder, 85, () => Model.LicenceNumber);
                AddSpacer<Spacer2>(builder, 90);
                builder.CloseElement();
            }

            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "text-input");
            builder.OpenComponent<DiscoveryInputTextArea>(102);
            builder.AddAttribute(103, "Id", InputHelper.CreateId("Commentaries", null));
            builder.AddAttribute(104, "Label", $"{Loc["CommentariesPlaceholder"]} *");
            builder.AddAttribute(105, "Resizable", true);
            builder.AddAttribute(106, "Height", "10rem");
            builder.AddAttribute(107, "Value", Model.Commentaries);
            builder.AddAttribute(108, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Commentaries = value));
            builder.AddAttribute(109, "ValueExpression", (Expression<Func<string>>)(() => Model.Commentaries));
            builder.CloseComponent();
            AddSpacer<Spacer1>(builder, 110);
            AddValidationMessage(builder, 115, () => Model.Commentaries);
            AddSpacer<Spacer2>(builder, 120);
            builder.CloseElement();

            AddSpacer<Spacer3>(builder, 130);

            builder.OpenElement(135, "div");
            builder.AddAttribute(136, "class", "mandatory-fields");
            builder.AddContent(137, Loc["MandatoryFields"].Value);
            builder.CloseElement();

            AddSpacer<Spacer3>(builder, 140);

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// OpenRegion gives the spacer its own sequence space, so the inner numbers 0 and 1 do not
        /// clash with the caller's numbers or with other helper calls.
        /// </summary>
        private static void AddSpacer<TSpacer>(RenderTreeBuilder builder, int sequence) where TSpacer : IComponent
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TSpacer>(0);
            builder.AddAttribute(1, "Vertical", true);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private static void AddValidationMessage(RenderTreeBuilder builder, int sequence, Expression<Func<string>> field)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<ValidationMessage<string>>(0);
            // The expression names the model property whose messages are shown, and it must point
            // to the same property as that input's ValueExpression for the messages to match.
            builder.AddAttribute(1, "For", field);
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
