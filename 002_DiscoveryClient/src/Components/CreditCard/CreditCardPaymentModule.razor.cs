/*
 * Shows a bill's card payment inside a modal and hands the card form to browser script. ShowModal
 * stores the bill's amount and number, then asks the credit card service for a form token. If a
 * token comes back, it gives script the token and a reference to this component, then waits for
 * the modal to close. Script calls back into ValidateForm, OnPaymentSuccess and OnPaymentError. A
 * successful payment closes the modal with a true result, which lets ShowModal reset the form and
 * show a success message. The markup is built by hand with render tree builder calls.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using System;
using System.Linq.Expressions;
using Microsoft.JSInterop;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Components.Inputs;
using System.Threading.Tasks;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.CreditCard;
using Discovery.BusinessLogic.Models.CreditCard;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Discovery.BusinessLogic.Models;
using Discovery.ViewModels.Forms;
using Discovery.Client.Extensions;

namespace Discovery.Client.Components.CreditCard
{
    public class CreditCardPaymentModule : ComponentBase
    {
        /// <summary>
        /// This marker attribute is put on every element rendered here, including inside the raw
        /// payment form markup, so that styles keyed to it match.
        /// </summary>
        private const string ScopeAttribute = "b-bvm322luko";

        /// <summary>
        /// The markup is added as one raw markup block, so Blazor does not diff the elements inside
        /// it.
        /// </summary>
        private const string PaymentFormMarkup =
            "<div id=\"sogeCommercePaymentForm\" b-bvm322luko>" +
            "<div class=\"kr-pan\" b-bvm322luko></div>\n" +
            "<div class=\"kr-expiry\" b-bvm322luko></div>\n" +
            "<div class=\"kr-security-code\" b-bvm322luko></div>\n" +
            "<div class=\"kr-form-error\" b-bvm322luko></div>\n" +
            "<button class=\"kr-payment-button\" b-bvm322luko></button></div>";

        [Inject] private IStringLocalizer<CreditCardPaymentModule> Loc { get; set; }
        [Inject] private IModalService ModalService { get; set; }
        [Inject] private ICreditCardService CreditCardService { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }

        [Parameter] public string ButtonText { get; set; }
        [Parameter] public CtaStyle? ButtonStyle { get; set; }
        [Parameter] public CtaSize ButtonSize { get; set; }
        [Parameter] public CtaType ButtonType { get; set; }
        [Parameter] public Icons? ButtonIcon { get; set; }
        [Parameter] public IconStyle? ButtonIconStyle { get; set; }
        [Parameter] public EventCallback PaymentSuccess { get; set; }

        private readonly CreditCardPaymentModel _model = new CreditCardPaymentModel();
        private EditForm _editForm;
        private decimal Amount { get; set; }
        private string BillNumber { get; set; }
        private Modal _modal;
        private ModalOptions _modalOptions;
        private DotNetObjectReference<CreditCardPaymentModule> _ref;
        private string _formToken;

        /// <summary>
        /// The modal options and the object reference are created once per component instance and
        /// reused on every ShowModal call.
        /// </summary>
        protected override void OnInitialized()
        {
            _modalOptions = new ModalOptions(BusinessLogic.Enumerations.ModalType.Modal, Loc["ModalTitle"])
            {
                CssClass = "modal-min-width"
            };
            // This reference is passed to script so that the JSInvokable methods below can be
            // called on this instance.
            _ref = DotNetObjectReference.Create(this);
        }

        /// <summary>
        /// The modal is only shown when a token is obtained. The awaited Show does not return until
        /// the modal closes, and then the form is reset whatever the outcome.
        /// </summary>
        public async Task ShowModal(BillModel model)
        {
            // These are stored before the token request so the next render shows this bill's total
            // and OnPaymentSuccess knows which bill to mark as pending.
            Amount = model.AmountAllTaxes;
            BillNumber = model.Number;

            if (!(await SetupFormAsync(model))) return;

            IModalResult result = await _modal.Show();
            ResetForm();

            // Only a boolean modal result leads to the success modal. OnPaymentSuccess closes with
            // ModalBoolResult(true).
            if(result as ModalBoolResult)
                await ModalService.ShowSuccessModal(Loc["PaymentSuccessModalTitle"], Loc["PaymentSuccessModalMessage"]);
        }

        /// <summary>
        /// Script removes the card form first, then consent is cleared and validation messages are
        /// dropped, so the next opening starts unticked.
        /// </summary>
        private void ResetForm()
        {
            ((IJSInProcessRuntime)JSRuntime).InvokeVoid("removeCreditCardPaymentForm");

            if (_model == null) return;
            _model.Consent = false;
            _editForm.EditContext.ResetValidation();
        }

        /// <summary>
        /// Returns false for a null or empty token, and then ShowModal shows nothing.
        /// </summary>
        private async Task<bool> SetupFormAsync(BillModel model)
        {
            _formToken = await CreditCardService.GetCreditCardPaymentFormTokenAsync(model);

            if (!string.IsNullOrEmpty(_formToken))
            {
                ((IJSInProcessRuntime)JSRuntime).InvokeVoid("setupCreditCardPaymentForm", _formToken, _ref);
                return true;
            }
            return false;
        }

        #region JsInvokable

        /// <summary>
        /// Script calls this before it goes ahead with a payment. Validation covers the consent
        /// checkbox, and StateHasChanged makes the validation messages render.
        /// </summary>
        [JSInvokable]
        public bool ValidateForm()
        {
            bool isValid = _editForm.EditContext.Validate();
            StateHasChanged();
            return isValid;
        }

        /// <summary>
        /// The bill is marked pending before the modal closes, and closing the modal finishes the
        /// Show awaited in ShowModal.
        /// </summary>
        [JSInvokable]
        public async Task OnPaymentSuccess()
        {
            await CreditCardService.PendingPayment(BillNumber);
            await _modal.Close(new ModalBoolResult(true));

            // The parent's callback only runs when one is bound.
            if (PaymentSuccess.HasDelegate)
                PaymentSuccess.InvokeAsync();

            _model.Consent = false;
            _editForm.EditContext.ResetValidation();
        }

        [JSInvokable]
        public void OnPaymentError()
        {
            Console.WriteLine("OnError");
        }

        #endregion

        #region Rendering

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The modal's content ignores the options it is given and always renders
            // BuildModalContent. The capture stores the Modal instance that ShowModal and
            // OnPaymentSuccess use.
            builder.OpenComponent<Modal>(0);
            builder.AddAttribute(1, "Options", (IModalOptions)_modalOptions);
            builder.AddAttribute(2, "Content", (RenderFragment<IModalOptions>)(options => BuildModalContent));
            builder.AddComponentReferenceCapture(3, value => _modal = (Modal)value);
            builder.CloseComponent();
        }

        private void BuildModalContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "ctn");
            builder.AddAttribute(2, ScopeAttribute);

            builder.OpenElement(3, "p");
            builder.AddAttribute(4, ScopeAttribute);
            builder.AddContent(5, (string)Loc["Text1"]);
            builder.CloseElement();

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "amount-ctn");
            builder.AddAttribute(8, ScopeAttribute);
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "title");
            builder.AddAttribute(11, ScopeAttribute);
            builder.AddContent(12, (string)Loc["TotalToPay"]);
            builder.CloseElement();
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "amount");
            builder.AddAttribute(15, ScopeAttribute);
            // Format f2 gives two decimals, so an amount of 12.5 shows as "12.50€" followed by the
            // localized TTC text. The decimal separator follows the current culture.
            builder.AddContent(16, $"{Amount:f2}€ {Loc["TTC"]}");
            builder.CloseElement();
            builder.CloseElement();

            // The spacer takes sequence numbers 17 and 18, which is why the form starts at 19.
            AddVerticalSpacer<Spacer3>(builder, 17);

            builder.OpenComponent<EditForm>(19);
            builder.AddAttribute(20, "Model", (object)_model);
            builder.AddAttribute(21, "ChildContent", (RenderFragment<EditContext>)(formContext => BuildFormContent));
            // _editForm is set here during render, and ValidateForm, ResetForm and
            // OnPaymentSuccess all use its EditContext.
            builder.AddComponentReferenceCapture(22, value => _editForm = (EditForm)value);
            builder.CloseComponent();

            builder.CloseElement();
        }

        private void BuildFormContent(RenderTreeBuilder builder)
        {
            // One expression is shared by the checkbox and the ValidationMessage, so both refer to
            // the same Consent field.
            Expression<Func<bool>> consentExpression = () => _model.Consent;

            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "consent");
            builder.AddAttribute(3, ScopeAttribute);
            builder.OpenComponent<DiscoveryInputCheckbox>(4);
            builder.AddAttribute(5, "Value", _model.Consent);
            // The callback writes the checkbox value straight into the model that the EditForm
            // validates.
            builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _model.Consent = value));
            builder.AddAttribute(7, "ValueExpression", consentExpression);
            builder.CloseComponent();
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "checkbox-side");
            builder.AddAttribute(10, ScopeAttribute);
            // The localized consent text is rendered as MarkupString, so any HTML in the resource
            // is rendered rather than escaped.
            builder.AddContent(11, new MarkupString(Loc["Consent"].ToString()));
            builder.CloseElement();
            builder.CloseElement();

            AddVerticalSpacer<Spacer1>(builder, 12);

            builder.OpenComponent<ValidationMessage<bool>>(14);
            builder.AddAttribute(15, "For", consentExpression);
            builder.CloseComponent();

            AddVerticalSpacer<Spacer4>(builder, 16);

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "inputs");
            builder.AddAttribute(20, ScopeAttribute);
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "light-gray-bg");
            builder.AddAttribute(23, ScopeAttribute);
            builder.OpenElement(24, "p");
            builder.AddAttribute(25, "class", "dark");
            builder.AddAttribute(26, ScopeAttribute);
            builder.AddContent(27, (string)Loc["Text2"]);
            builder.CloseElement();
            // The raw payment form sits inside the grey block after the Text2 paragraph.
            builder.AddMarkupContent(28, PaymentFormMarkup);
            builder.CloseElement();
            builder.CloseElement();

            AddVerticalSpacer<Spacer2>(builder, 29);

            builder.OpenElement(31, "p");
            builder.AddAttribute(32, "class", "small");
            builder.AddAttribute(33, ScopeAttribute);
            builder.AddContent(34, (string)Loc["Text3"]);
            builder.CloseElement();

            AddVerticalSpacer<Spacer3>(builder, 35);
        }

        /// <summary>
        /// Uses two sequence numbers, the given one for the component and the one after it for its
        /// Vertical attribute, so callers skip a number after each spacer.
        /// </summary>
        private static void AddVerticalSpacer<TSpacer>(RenderTreeBuilder builder, int sequence) where TSpacer : IComponent
        {
            builder.OpenComponent<TSpacer>(sequence);
            builder.AddAttribute(sequence + 1, "Vertical", true);
            builder.CloseComponent();
        }

        #endregion
    }
}
