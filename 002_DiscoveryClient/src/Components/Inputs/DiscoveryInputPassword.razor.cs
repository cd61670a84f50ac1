/*
 * Wraps an InputPassword in a labelled field with an icon that shows or hides the typed text, and
 * can take part in edit-form validation. SetParametersAsync applies the parameters itself. When
 * UseEditForm is set, it requires a cascading EditContext and builds the field identifier and
 * failure attributes before the base receives an empty parameter set. Value edits flow from the
 * child through CurrentValue to ValueChanged and then to the EditContext. Typed text reaches
 * OnInput from script: OnFocus registers this component's DotNetObjectReference, OnBlur
 * unregisters it, and each OnInput call recomputes the CheckPassword rule flags and re-renders so
 * TooltipTemplate can show them.
 */
using Discovery.Client.Shared;
using Discovery.BusinessLogic.Helper;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using System.Collections.Generic;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Discovery.Client.Components.Inputs
{
    public class DiscoveryInputPassword : AsyncValidatedInputBase
    {
        #region Events
        /// <summary>
        /// Raised from OnInput with each value that script reports, after CheckPassword has been
        /// updated for that value.
        /// </summary>
        public event Action<string> Input;
        #endregion

        #region Members
        /// <summary>
        /// Created once after the first render and handed to script on focus so script can call
        /// OnInput; released in Dispose.
        /// </summary>
        private DotNetObjectReference<DiscoveryInputPassword> _objRef;
        /// <summary>
        /// Captured by the component reference in BuildRenderTree, so it is set only after the
        /// first render; ChangePasswordVisibility calls ShowText or HideText on it.
        /// </summary>
        private InputPassword _inputPassword;
        private Dictionary<string, object> _additionalAttributes;

        /// <summary>
        /// Starts false, so the field begins masked and the icon is the visibility_off one.
        /// </summary>
        private bool _isShowing;
        #endregion

        #region Properties
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Parameter] public string Id { get; set; }
        [Parameter] public string Label { get; set; }
        [Parameter] public string Value { get; set; }
        [Parameter] public EventCallback<string> ValueChanged { get; set; }
        [Parameter] public Expression<Func<string>> ValueExpression { get; set; }
        [Parameter] public RenderFragment<DiscoveryInputPassword> TooltipTemplate { get; set; }
        /// <summary>
        /// Holds any unmatched attributes; CssClass, Disabled and AutoComplete read the "class",
        /// "disabled" and "autocomplete" entries from it.
        /// </summary>
        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> AdditionalParameters { get; set; }

        [Parameter] public EventCallback<DiscoveryInputPassword> Focus { get; set; }
        [Parameter] public EventCallback<DiscoveryInputPassword> Blur { get; set; }

        [CascadingParameter] public EditContext EditContext { get; set; }

        /// <summary>
        /// Gives the base class the single field this input validates, built from the bound
        /// ValueExpression.
        /// </summary>
        protected override FieldIdentifier[] CreateFieldIdentifiers()
        {
            return new FieldIdentifier[] { FieldIdentifier.Create(ValueExpression) };
        }

        private FieldIdentifier FieldIdentifier { get; set; }

        public ValidatePassword CheckPassword { get; } = new ValidatePassword();
        #endregion

        #region Overrides
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);

            if (firstRender)
            {
                _objRef = DotNetObjectReference.Create(this);
            }
        }
        public override Task SetParametersAsync(ParameterView parameters)
        {
            // Parameters are assigned before the checks below so UseEditForm, EditContext and
            // ValueExpression hold the values just passed in.
            parameters.SetParameterProperties(this);

            if (UseEditForm)
            {
                if (EditContext is null)
                {
                    throw new InvalidOperationException($"{GetType()} need a valid {nameof(EditContext)}.");
                }

                FieldIdentifier = FieldIdentifier.Create(ValueExpression);

                // Passed by ref so the helper can create or replace the dictionary according to
                // the field's current validation state.
                DiscoveryInputHelper.SetAdditionalAttributesIfValidationFailed(EditContext, FieldIdentifier, ref _additionalAttributes);
            }

            // We don't want to pass the parameters, so sending empty dictionary
            return base.SetParametersAsync(ParameterView.Empty);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "discovery-input " + CssClass + " " + DisabledClass);

            builder.OpenComponent<InputPassword>(2);
            builder.AddAttribute(3, "id", Id);
            builder.AddAttribute(4, "disabled", Disabled);
            builder.AddAttribute(5, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, OnFocus));
            builder.AddAttribute(6, "Blur", EventCallback.Factory.Create(this, OnBlur));
            builder.AddAttribute(7, "autoComplete", AutoComplete);
            builder.AddAttribute(8, "class", FieldIdentifierCssClass);
            builder.AddAttribute(9, "placeholder", Label);
            // Keeps Label in step when the child reports a new placeholder, so the label element
            // below shows the same text.
            builder.AddAttribute(10, "placeholderChanged", EventCallback.Factory.Create<string>(this, (string placeholder) => { Label = placeholder; }));
            builder.AddAttribute(11, "Value", CurrentValue);
            builder.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<string>(this, (string newValue) => { CurrentValue = newValue; }));
            // The child binds to this component's CurrentValue, not to the outer ValueExpression.
            builder.AddAttribute(13, "ValueExpression", (Expression<Func<string>>)(() => CurrentValue));
            builder.AddComponentReferenceCapture(14, reference => _inputPassword = (InputPassword)reference);
            builder.CloseComponent();

            builder.AddMarkupContent(15, "\n    ");
            builder.OpenElement(16, "label");
            builder.AddAttribute(17, "for", Id);
            builder.AddContent(18, Label);
            builder.CloseElement();

            builder.AddMarkupContent(19, "\n    ");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "icon left");
            // Loader and the icon span use different sequence numbers, so switching IsLoading
            // swaps one element for the other rather than patching it.
            if (IsLoading)
            {
                builder.OpenComponent<Loader>(22);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(23, "span");
                builder.AddAttribute(24, "class", "material-icons");
                builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangePasswordVisibility));
                // Cancelling mousedown keeps focus in the input when the icon is clicked, so
                // OnBlur does not unregister the script hook.
                builder.AddEventPreventDefaultAttribute(26, "onmousedown", true);
                builder.AddContent(27, IconsManager.GetSvg(MaterialDesignIcon));
                builder.CloseElement();
            }
            builder.CloseElement();

            if (TooltipTemplate != null)
            {
                builder.AddContent(28, TooltipTemplate(this));
            }

            builder.CloseElement();
        }
        #endregion

        #region Internal
        private string CurrentValue
        {
            get => Value;
            // Equal values return early, so no ValueChanged or field-changed notice is raised;
            // "abc" to "abc" does nothing, while "abc" to "abcd" sets Value, notifies the parent,
            // then the EditContext.
            set
            {
                if (EqualityComparer<string>.Default.Equals(Value, value))
                {
                    return;
                }
                Value = value;
                if (ValueChanged.HasDelegate)
                {
                    ValueChanged.InvokeAsync(value);
                }

                EditContext?.NotifyFieldChanged(FieldIdentifier);
            }
        }

        private string CssClass
        {
            // A missing or non-string "class" entry yields an empty string.
            get => AdditionalParameters != null && AdditionalParameters.TryGetValue("class", out var val) && val is string str ? str : string.Empty;
        }

        private string FieldIdentifierCssClass
        {
            // Under UseEditForm, SetParametersAsync has already ensured EditContext is not null;
            // FieldCssClass gives classes such as "modified valid" or "modified invalid".
            get => UseEditForm ? EditContext.FieldCssClass(FieldIdentifier) : string.Empty;
        }

        private string DisabledClass
        {
            get => Disabled ? "disabled" : string.Empty;
        }

        private bool Disabled
        {
            // Only a boolean true counts: a string "true" or a missing entry leaves the field
            // enabled.
            get => AdditionalParameters != null && AdditionalParameters.TryGetValue("disabled", out var val) && val is bool disabled && disabled;
        }

        private string AutoComplete
        {
            get => AdditionalParameters != null && AdditionalParameters.TryGetValue("autocomplete", out var val) && val is string str ? str : string.Empty;
        }

        public Icons MaterialDesignIcon
        {
            get
            {
                if (!_isShowing)
                    return Icons.material_design_play_visibility_off;
                return Icons.material_design_visibility;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// When disabled, the flag is not toggled, but its current state is still reapplied to the
        /// child.
        /// </summary>
        public void ChangePasswordVisibility()
        {
            if (!Disabled)
            {
                _isShowing = !_isShowing;
            }

            if (_isShowing)
            {
                _inputPassword.ShowText();
            }
            else
            {
                _inputPassword.HideText();
            }
        }

        /// <summary>
        /// Each flag is the negation of its helper's result, so true means that rule is not met by
        /// the value.
        /// </summary>
        private void UpdateCheckPassword(string value)
        {
            CheckPassword.InvalidCharLength = !PasswordHelper.HasMinimumSize(value);
            CheckPassword.InvalidMaj = !PasswordHelper.ContainsUpperCase(value);
            CheckPassword.InvalidNumber = !PasswordHelper.ContainsNumber(value);
            CheckPassword.InvalidSpecialChar = !PasswordHelper.ContainsSpecialChar(value);
        }

        /// <summary>
        /// The synchronous InvokeVoid needs an in-process JS runtime; Id tells script which element
        /// to watch.
        /// </summary>
        private void OnFocus(FocusEventArgs args)
        {
            (JSRuntime as IJSInProcessRuntime).InvokeVoid(
                "registerNewPasswordInput",
                _objRef,
                Id
            );

            if (Focus.HasDelegate)
            {
                Focus.InvokeAsync(this);
            }
        }

        /// <summary>
        /// Removes the registration made in OnFocus before notifying the parent.
        /// </summary>
        private void OnBlur()
        {
            (JSRuntime as IJSInProcessRuntime).InvokeVoid(
                "unregisterNewPasswordInput"
            );

            if (Blur.HasDelegate)
            {
                Blur.InvokeAsync(this);
            }
        }

        /// <summary>
        /// Called from script with the current text; StateHasChanged is needed because a JS-invoked
        /// call does not re-render on its own, and TooltipTemplate reads CheckPassword.
        /// </summary>
        [JSInvokable]
        public void OnInput(string value)
        {
            UpdateCheckPassword(value);

            Input?.Invoke(value);

            StateHasChanged();
        }

        /// <summary>
        /// Disposing the reference stops script from reaching this instance; setting it to null
        /// makes a second call harmless.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                _objRef?.Dispose();
                _objRef = null;
            }
        }
        #endregion

        /// <summary>
        /// Every flag starts true, so before any input all rules report as unmet.
        /// </summary>
        public class ValidatePassword
        {
            public bool InvalidCharLength { get; set; } = true;
            public bool InvalidMaj { get; set; } = true;
            public bool InvalidNumber { get; set; } = true;
            public bool InvalidSpecialChar { get; set; } = true;
        }
    }
}
