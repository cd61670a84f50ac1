/*
 * Renders a Blazor form for changing the mobile phone number, with fields for the new number, its
 * confirmation and the current password, all bound to view model properties. On the first render,
 * the form's EditContext is handed to the view model and the input references are put into
 * dictionaries that the phone and password validators receive. Saving is wired through the
 * LoadingButtonEvents attribute, which names SaveViewAsync and the SaveStart and SaveEnd events.
 * Those events are re-raised from the view model's own SaveStart and SaveEnd. On mobile, the form
 * also renders its own save and cancel buttons; otherwise it renders only the mandatory-field
 * note.
 */
using Discovery.BusinessLogic.Models;
using Discovery.Client.Components.Buttons;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Shared;
using Discovery.ViewModels.Forms;
using Discovery.ViewModels.ViewModel.UpdateViewModel;
using Privivan.Blazor.Components.CallToAction;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Discovery.Client.Components.UserInformations.PersonalInformations
{
    [LoadingButtonEvents(SaveLoadingButtonId, nameof(SaveViewAsync),
        nameof(SaveStart), nameof(SaveEnd))]
    public class UpdateMobilePhoneModal : ViewBase<IMobilePhoneViewModel, MobilePhoneModel>, IUpdateSecurityAndConnexionModal
    {
        #region Constants

        /// <summary>
        /// The same identifier is given to the LoadingButtonEvents attribute on the class and to
        /// the mobile LoadingButton's Id, so the two must stay equal for the button to be tied to
        /// SaveViewAsync.
        /// </summary>
        private const string SaveLoadingButtonId = "ED40JALTETRO6-17C76-4FDD-94ED-E904E44452E3";

        #endregion Constants

        #region Attributes

        /// <summary>
        /// Set by component reference capture during rendering, so these are only usable after the
        /// first render, not in OnInitialized.
        /// </summary>
        private EditForm _editForm = null!;
        private DiscoveryInputPhone _newMobilePhoneInput = null!;
        private DiscoveryInputPhone _confirmMobilePhoneInput = null!;
        private DiscoveryInputPassword _actualPasswordInput = null!;
        /// <summary>
        /// Keyed by the validator field names and filled once on first render; because the same
        /// dictionary instances are passed to the validators while rendering, those validators see
        /// the entries added later.
        /// </summary>
        private readonly Dictionary<string, DiscoveryInputPhone> _pairedFieldsName = new();
        private readonly Dictionary<string, DiscoveryInputPassword> _actualPasswordPairedFieldsName = new();

        #endregion Attributes

        #region Properties

        [Inject] private IStringLocalizer<UpdateMobilePhoneModalLoc> Loc { get; set; } = null!;

        [Inject] private IStringLocalizer<PersonalInformation> PersonalInformationLoc { get; set; } = null!;

        /// <summary>
        /// Both cascading values are dereferenced with the null-forgiving operator, so an ancestor
        /// must supply them before DiscardChangeAndCloseAsync or a failing ValidateForm runs.
        /// </summary>
        [CascadingParameter] private NavMenuMobileHandle? NavMenuMobileHandle { get; set; } = null!;

        [CascadingParameter] private ErrorScrollerHandle? ErrorScrollerHandle { get; set; } = null!;

        #endregion Properties

        #region OutPutEvents

        /// <summary>
        /// Named in the LoadingButtonEvents attribute and raised only by forwarding the view
        /// model's events of the same name.
        /// </summary>
        public event Action? SaveStart;

        public event Action? SaveEnd;

        #endregion

        #region Callbacks

        /// <summary>
        /// Receives the newly saved number after OnMobileUpdatedAsync has copied it into
        /// ActualMobilePhone.
        /// </summary>
        [Parameter] public EventCallback<string> OnMobileUpdated { get; set; }

        #endregion Callbacks

        #region Methods

        /// <summary>
        /// Each subscription here has a matching unsubscription in DisposeManagedResources, so the
        /// view model stops calling into the component once it is disposed.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            LoadingButtonManager.SetupComponent(this);
            ViewModel.SaveStart += ViewModel_SaveStart;
            ViewModel.SaveEnd += ViewModel_SaveEnd;
        }

        protected override void DisposeManagedResources()
        {
            LoadingButtonManager.DisposeComponent(this);
            ViewModel.SaveStart -= ViewModel_SaveStart;
            ViewModel.SaveEnd -= ViewModel_SaveEnd;
        }

        private void ViewModel_SaveStart()
        {
            SaveStart?.Invoke();
        }

        private void ViewModel_SaveEnd()
        {
            SaveEnd?.Invoke();
        }

        /// <summary>
        /// The menu is closed before the view model is reset.
        /// </summary>
        public async Task DiscardChangeAndCloseAsync()
        {
            await NavMenuMobileHandle!.CloseMenu();
            await DiscardChangeAsync();
        }

        /// <summary>
        /// Reset is synchronous, so a completed task is returned to match the Task-returning
        /// signature.
        /// </summary>
        public Task DiscardChangeAsync()
        {
            ViewModel.Reset();
            return Task.CompletedTask;
        }

        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);

            // The guard matters because Dictionary.Add throws on a duplicate key, and the EditForm
            // reference only exists once the first render has captured it.
            if (firstRender)
            {
                (ViewModel as IWithFormViewModel)!.EditContext = _editForm!.EditContext;
                _actualPasswordPairedFieldsName.Add("ActualPassword", _actualPasswordInput);
                _pairedFieldsName.Add("NewMobilePhone", _newMobilePhoneInput);
                _pairedFieldsName.Add("ConfirmMobilePhone", _confirmMobilePhoneInput);
            }
        }

        /// <summary>
        /// Returns true straight away on success; otherwise it moves focus to the first input in
        /// error and returns false.
        /// </summary>
        public async Task<bool> ValidateForm()
        {
            if (await (ViewModel as IWithFormViewModel)!.ValidateForm()) return true;
            await ErrorScrollerHandle!.FocusInErrorInput();

            return false;
        }

        public async Task<bool> SaveViewAsync()
        {
            return await ViewModel.SaveAsync();
        }

        private async Task OnMobileUpdatedAsync(IViewModel<object> arg)
        {
            // Copying the new number into ActualMobilePhone makes the "actual and new must differ"
            // validator compare later entries against the number just saved.
            ViewModel.ActualMobilePhone = ViewModel.NewMobilePhone;

            await OnMobileUpdated.InvokeAsync(ViewModel.NewMobilePhone);
        }

        /// <summary>
        /// Ignores its argument and forwards the component's own ViewModel.
        /// </summary>
        private async Task OnViewModelSavedAsync(IViewModel<object> viewModel)
        {
            await OnMobileUpdatedAsync(ViewModel);
        }

        #endregion Methods

        #region Rendering

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddAttribute(1, nameof(EditForm.Model), ViewModel);
            // The EditContext argument is discarded because the context is read from the captured
            // _editForm after the first render.
            builder.AddAttribute(2, nameof(EditForm.ChildContent), (RenderFragment<EditContext>)(_ => BuildFormContent));
            builder.AddComponentReferenceCapture(3, form => _editForm = (EditForm)form);
            builder.CloseComponent();
        }

        private void BuildFormContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PhoneValidator>(0);
            builder.AddAttribute(1, "NewPhoneFieldName", "NewMobilePhone");
            builder.AddAttribute(2, "PairedFieldsName", _pairedFieldsName);
            builder.AddAttribute(3, "IsMobilePhone", true);
            builder.CloseComponent();

            // New and confirmation must match. For example, if the new field holds "A" and the
            // confirmation holds "B", the message is attached to ConfirmMobilePhone.
            builder.OpenComponent<StringCompareFieldValidator>(4);
            builder.AddAttribute(5, "FieldNameA", "NewMobilePhone");
            builder.AddAttribute(6, "FieldNameB", "ConfirmMobilePhone");
            builder.AddAttribute(7, "MustBeIdentical", true);
            builder.AddAttribute(8, "ErrorMessage", (string)Loc["NewAndConfirmDifferentErrorMessage"]);
            builder.AddAttribute(9, "DisplayErrorOn", CompareFieldMessageDisplay.OnFieldB);
            builder.CloseComponent();

            // With MustBeIdentical false, the check is inverted: entering the current number as
            // the new one raises the error on NewMobilePhone.
            builder.OpenComponent<StringCompareFieldValidator>(10);
            builder.AddAttribute(11, "FieldNameA", "ActualMobilePhone");
            builder.AddAttribute(12, "FieldNameB", "NewMobilePhone");
            builder.AddAttribute(13, "MustBeIdentical", false);
            builder.AddAttribute(14, "ErrorMessage", (string)Loc["ActualAndNewEqualErrorMessage"]);
            builder.AddAttribute(15, "DisplayErrorOn", CompareFieldMessageDisplay.OnFieldB);
            builder.CloseComponent();

            // Reads the current password through the dictionary that OnAfterRender fills with the
            // "ActualPassword" input.
            builder.OpenComponent<CheckActualPasswordValidator>(16);
            builder.AddAttribute(17, "ActualPasswordFieldName", "ActualPassword");
            builder.AddAttribute(18, "PairedFieldsName", _actualPasswordPairedFieldsName);
            builder.CloseComponent();

            // Adds checks from data annotation attributes on the view model alongside the custom
            // validators above.
            builder.OpenComponent<DataAnnotationsValidator>(19);
            builder.CloseComponent();

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "updateText");
            // Casting to MarkupString inserts the resource text as raw HTML instead of encoding
            // it.
            builder.AddContent(22, (MarkupString)Loc[UpdateMobilePhoneModalLoc.Explanations].ToString());
            builder.CloseElement();

            AddVerticalSpacer<Spacer3>(builder, 23);

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "change-email input-ctn inputMargin");

            // The " *" suffix marks the field as mandatory. Each call receives its own outer
            // sequence number, and the helper opens a region inside it.
            AddInputField<DiscoveryInputPhone>(builder, 26,
                InputHelper.CreateId("NewMobilePhone", null),
                $"{Loc["NewMobilePhone"]} *",
                ViewModel.NewMobilePhone,
                value => ViewModel.NewMobilePhone = value,
                () => ViewModel.NewMobilePhone,
                input => _newMobilePhoneInput = input,
                isLast: false);

            AddInputField<DiscoveryInputPhone>(builder, 27,
                InputHelper.CreateId("ConfirmMobilePhone", null),
                $"{Loc["ConfirmNewMobilePhone"]} *",
                ViewModel.ConfirmMobilePhone,
                value => ViewModel.ConfirmMobilePhone = value,
                () => ViewModel.ConfirmMobilePhone,
                input => _confirmMobilePhoneInput = input,
                isLast: false);

            // The element id "MobileActualPassword" differs from the "ActualPassword" key used by
            // the password validator, which identifies the field through the dictionary, not
            // through the id.
            AddInputField<DiscoveryInputPassword>(builder, 28,
                InputHelper.CreateId("MobileActualPassword", null),
                $"{Loc[UpdateMobilePhoneModalLoc.Password]} *",
                ViewModel.ActualPassword,
                value => ViewModel.ActualPassword = value,
                () => ViewModel.ActualPassword,
                input => _actualPasswordInput = input,
                isLast: true);

            builder.CloseElement();

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "updateText");
            builder.AddContent(31, (string)Loc["PasswordReminding"]);
            builder.CloseElement();

            AddVerticalSpacer<Spacer4>(builder, 32);

            // Outside mobile, the method ends after the mandatory note, so the save and cancel
            // buttons below are rendered only on mobile.
            if (!MediaQueries.IsMobile)
            {
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "mandatory-field");
                builder.AddContent(35, (string)PersonalInformationLoc["MandatoryField"]);
                builder.CloseElement();
                return;
            }

            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "mobile-footer");

            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "mandatory-field");
            builder.AddContent(40, (string)PersonalInformationLoc["MandatoryField"]);
            builder.CloseElement();

            // Its Id equals SaveLoadingButtonId, which links this button to the save flow declared
            // on the class.
            builder.OpenComponent<LoadingButton>(41);
            builder.AddAttribute(42, "Text", (string)PersonalInformationLoc["SaveButtonText"]);
            builder.AddAttribute(43, "LoadingText", (string)PersonalInformationLoc["SaveButtonLoadingText"]);
            builder.AddAttribute(44, "Id", SaveLoadingButtonId);
            builder.CloseComponent();

            builder.OpenComponent<CallToAction>(45);
            builder.AddAttribute(46, "CtaStyle", (CtaStyle?)CtaStyle.Outline);
            builder.AddAttribute(47, "CtaType", CtaType.Button);
            builder.AddAttribute(48, "CtaSize", CtaSize.Medium);
            builder.AddAttribute(49, "CtaText", (string)PersonalInformationLoc["ResetButtonText"]);
            // Cancel closes the mobile menu and then resets the view model through
            // DiscardChangeAndCloseAsync.
            builder.AddAttribute(50, "OnClick", EventCallback.Factory.Create(this, DiscardChangeAndCloseAsync));
            builder.CloseComponent();

            AddVerticalSpacer<Spacer6>(builder, 51);

            builder.CloseElement();
        }

        /// <summary>
        /// Wraps one labelled input in a region so its inner sequence numbers restart at 0 on each
        /// call. The input, its ValidationMessage and the view model property share one value
        /// expression, so errors for that property show under that input.
        /// </summary>
        private void AddInputField<TInput>(RenderTreeBuilder builder, int sequence, string id, string label,
            string? value, Action<string> valueChanged, Expression<Func<string>> valueExpression,
            Action<TInput> capture, bool isLast) where TInput : IComponent
        {
            builder.OpenRegion(sequence);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "widthMax");

            builder.OpenComponent<TInput>(2);
            builder.AddAttribute(3, "Id", id);
            builder.AddAttribute(4, "Label", label);
            builder.AddAttribute(5, "autoComplete", "off");
            builder.AddAttribute(6, "Value", value);
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create(this, valueChanged));
            builder.AddAttribute(8, "ValueExpression", valueExpression);
            builder.AddComponentReferenceCapture(9, component => capture((TInput)component));
            builder.CloseComponent();

            AddVerticalSpacer<Spacer2>(builder, 10);

            builder.OpenComponent<ValidationMessage<string>>(11);
            builder.AddAttribute(12, "For", valueExpression);
            builder.CloseComponent();

            // The two branches use different sequence numbers, 13 and 14, so the renderer treats
            // the final spacer as a distinct frame depending on isLast. The last field gets the
            // larger Spacer3.
            if (isLast)
            {
                AddVerticalSpacer<Spacer3>(builder, 13);
            }
            else
            {
                AddVerticalSpacer<Spacer2>(builder, 14);
            }

            builder.CloseElement();

            builder.CloseRegion();
        }

        /// <summary>
        /// A region gives each spacer its own sequence space, so callers need only one sequence
        /// number per spacer.
        /// </summary>
        private static void AddVerticalSpacer<TSpacer>(RenderTreeBuilder builder, int sequence) where TSpacer : IComponent
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TSpacer>(0);
            builder.AddAttribute(1, "Vertical", true);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        #endregion Rendering
    }
}
