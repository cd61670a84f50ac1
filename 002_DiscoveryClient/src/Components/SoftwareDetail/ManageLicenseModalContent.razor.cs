/*
 * Renders a license-termination form inside a cascaded modal, binding a reason dropdown and a
 * comment box to a TerminateLicenseModel that is checked by data annotations. OnParametersSet
 * attaches the incoming software addons to the model and rebuilds the reason options from the
 * TerminateContractReason enum. The render tree captures the EditForm, so a caller can run
 * ValidateFormAsync, which validates the model and re-renders to show messages. Reset clears the
 * two user fields and their validation state. The model instance lives as long as the component,
 * so entered values stay across openings until Reset runs.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Models.SoftwareDetail;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Helpers;
using Discovery.ViewModels.Forms;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using System.Collections.Generic;

namespace Discovery.Client.Components.SoftwareDetail
{
    public class ManageLicenseModalContent : ComponentBase
    {
        /// <summary>
        /// Added as a valueless attribute on each rendered element so that CSS-isolated styles
        /// scoped to this value apply; every element built in BuildFormContent must add it too.
        /// </summary>
        private const string CssScope = "b-ltimncey2x";

        [Inject]
        private IStringLocalizer<ManageLicenseModalContent> Loc { get; set; }

        [CascadingParameter]
        private Modal Modal { get; set; }

        [Parameter]
        public SoftwareAddonsModel SoftwareAddonsModel { get; set; }

        [Parameter]
        public string SoftwareLicenseLabel { get; set; }

        private EditForm _editForm;

        private Dictionary<string, string> _terminateContractReasons;

        /// <summary>
        /// Created once and never replaced; the EditForm's EditContext is bound to this instance,
        /// so fields are changed in place rather than by assigning a new model.
        /// </summary>
        public TerminateLicenseModel Model { get; } = new();

        protected override void OnInitialized()
        {
            // Runs before the first render, when _editForm is still null, which is why Reset uses
            // a null-conditional call.
            Reset();
        }

        protected override void OnParametersSet()
        {
            Model.SoftwareAddons = SoftwareAddonsModel;
            // Rebuilt on every parameter update, with the false argument passed to the helper
            // unchanged; the dictionary feeds the select's Data attribute.
            _terminateContractReasons = FilterHelper.EnumToFilterDictionary<TerminateContractReason>(this,false);

            base.OnParametersSet();
        }

        public async Task<bool> ValidateFormAsync()
        {
            // Relies on _editForm having been captured by an earlier render; called before the
            // first render, it would dereference null. Validate runs the DataAnnotationsValidator
            // rules and fills the message store.
            var isValid = _editForm.EditContext.Validate();
            // Forces a re-render so the ValidationMessage components show errors raised outside
            // the normal event flow.
            StateHasChanged();
            return isValid;
        }

        public void Reset()
        {
            Model.TerminateContractComment = null;
            Model.TerminateContractReason = null;
            // Clears messages left from an earlier validation so that a reused form does not show
            // stale errors.
            _editForm?.EditContext.ResetValidation();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed per source position so the diffing algorithm can match
            // frames across renders; they must not be computed at runtime.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "manage-softwareLicense-modal");
            builder.AddAttribute(2, CssScope);

            builder.OpenComponent<EditForm>(3);
            builder.AddAttribute(4, "Model", (object)Model);
            // The EditContext argument is ignored, and BuildFormContent reads Model directly. It
            // starts its own numbering at 0 because it builds a separate fragment.
            builder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder => BuildFormContent(formBuilder)));
            // Stores the EditForm instance once it exists, giving ValidateFormAsync and Reset
            // access to its EditContext.
            builder.AddComponentReferenceCapture(6, reference => _editForm = (EditForm)reference);
            builder.CloseComponent();

            builder.CloseElement();
        }

        private void BuildFormContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();
            builder.AddMarkupContent(1, "\n\n        ");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, CssScope);
            builder.AddContent(4, Loc["ManageLicenseModalText"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(5, "\n        ");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, CssScope);
            builder.AddContent(8, SoftwareLicenseLabel);
            builder.CloseElement();
            builder.AddMarkupContent(9, "\n\n            ");

            builder.OpenComponent<Spacer2>(10);
            builder.AddAttribute(11, "Vertical", true);
            builder.CloseComponent();
            builder.AddMarkupContent(12, "\n            ");

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, CssScope);
            builder.OpenComponent<DiscoveryInputSelect>(15);
            builder.AddAttribute(16, "Data", (IReadOnlyDictionary<string, string>)_terminateContractReasons);
            builder.AddAttribute(17, "placeholder", Loc["TerminateContractReason"].Value);
            builder.AddAttribute(18, "SkipCssOverflow", true);
            builder.AddAttribute(19, "class", "standard");
            builder.AddAttribute(20, "Value", Model.TerminateContractReason);
            builder.AddAttribute(21, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.TerminateContractReason = value));
            // ValueExpression lets the input resolve its field identifier, so validation state and
            // CSS classes attach to TerminateContractReason.
            builder.AddAttribute(22, "ValueExpression", (Expression<Func<string>>)(() => Model.TerminateContractReason));
            builder.CloseComponent();
            builder.AddMarkupContent(23, "\n                ");
            builder.OpenComponent<ValidationMessage<string>>(24);
            // Shows messages only for the reason field.
            builder.AddAttribute(25, "For", (Expression<Func<string>>)(() => Model.TerminateContractReason));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(26, "\n            ");

            builder.OpenComponent<Spacer2>(27);
            builder.AddAttribute(28, "Vertical", true);
            builder.CloseComponent();
            builder.AddMarkupContent(29, "\n            ");

            builder.OpenComponent<DiscoveryInputTextArea>(30);
            builder.AddAttribute(31, "Height", "10rem");
            builder.AddAttribute(32, "Label", Loc["Comments"].Value);
            builder.AddAttribute(33, "Resizable", false);
            builder.AddAttribute(34, "Value", Model.TerminateContractComment);
            builder.AddAttribute(35, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.TerminateContractComment = value));
            // Binds the comment the same way, but no ValidationMessage is rendered for this field,
            // so its errors would not appear next to it.
            builder.AddAttribute(36, "ValueExpression", (Expression<Func<string>>)(() => Model.TerminateContractComment));
            builder.CloseComponent();
            builder.AddMarkupContent(37, "\n\n        ");

            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "mobile-footer");
            builder.AddAttribute(40, CssScope);
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "mandatory-field");
            builder.AddAttribute(43, CssScope);
            builder.AddContent(44, Loc["MandatoryFields"].Value);
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
