/*
 * Wraps Blazor's InputRadio<TValue> in a div with two labels and an optional tooltip. Both labels
 * point at Id, so clicking either one selects the radio. InputRadio needs an
 * InputRadioGroup<TValue> ancestor, so this component must be placed inside one.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;
namespace Discovery.Client.Components.Inputs
{
    public class DiscoveryInputRadio<TValue> : ComponentBase
    {
        [Parameter]
        public string Id { get; set; }

        [Parameter]
        public string Label { get; set; }

        [Parameter]
        public TValue Value { get; set; }

        [Parameter]
        public RenderFragment? TooltipTemplate { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object> AdditionelParameters { get; set; }

        /// <summary>
        /// The class comes from captured attributes; a missing or non-string value adds nothing.
        /// Example: class="wide" renders "discovery-input wide".
        /// </summary>
        private string CssClass => AdditionelParameters != null
                           && AdditionelParameters.TryGetValue("class", out var classValue)
                           && classValue is string cssClass ? cssClass : string.Empty;
        private bool Disabled => AdditionelParameters != null
                          && AdditionelParameters.TryGetValue("disabled", out var disabledValue)
                          && disabledValue is bool disabled ? disabled : false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "discovery-input " + CssClass);

            // Only id, Value and disabled reach the radio; other captured attributes, including
            // class, stay on the wrapper logic.
            builder.OpenComponent<InputRadio<TValue>>(2);
            builder.AddAttribute(3, "id", Id);
            builder.AddAttribute(4, "Value", Value);
            builder.AddAttribute(5, "disabled", Disabled);
            builder.CloseComponent();

            // This label has no text of its own but is still linked to the radio through Id.
            builder.OpenElement(6, "label");
            builder.AddAttribute(7, "for", Id);
            builder.CloseElement();

            builder.OpenElement(8, "label");
            builder.AddAttribute(9, "for", Id);
            builder.AddAttribute(10, "class", "discovery-input-label");
            builder.AddContent(11, Label);
            builder.CloseElement();

            // A null TooltipTemplate renders nothing here.
            builder.AddContent(12, TooltipTemplate);

            builder.CloseElement();
        }
    }
}
