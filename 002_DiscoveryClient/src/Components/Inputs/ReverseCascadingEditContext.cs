/*
 * Exposes the EditContext cascaded by an enclosing form to the parent through a two-way bound
 * Value parameter. If no value is bound yet, it takes the cascaded context and raises ValueChanged
 * with it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System;

namespace Discovery.Client.Components.Inputs
{
    public class ReverseCascadingEditContext : ComponentBase
    {
        [CascadingParameter] EditContext CascadedEditContext { get; set; }

        [Parameter] public EditContext Value { get; set; }

        [Parameter] public EventCallback<EditContext> ValueChanged { get; set; }

        [Parameter] public Expression<Func<EditContext>> ValueExpression { get; set; }

        /// <summary>
        /// Parameters are applied by hand, so SetupEditContext runs first; the base then receives
        /// an empty ParameterView so they are not set a second time.
        /// </summary>
        public override Task SetParametersAsync(ParameterView parameters)
        {
            parameters.SetParameterProperties(this);

            SetupEditContext();

            return base.SetParametersAsync(ParameterView.Empty);
        }

        private void SetupEditContext()
        {
            // A bound Value that is not null is kept; only a null one is filled from the cascade.
            if (Value is null)
            {
                if (CascadedEditContext is null)
                    throw new InvalidOperationException($"{GetType()} requires a cascading parameter " +
                        $"of type {nameof(EditContext)}. For example, you can use {GetType().FullName} inside " +
                        $"an {nameof(EditForm)}.");

                Value = CascadedEditContext;
                ValueChanged.InvokeAsync(Value);
            }
        }
    }


    public class ReverseCascadingEditContextHandle
    {
        public EditContext EditContext { get; set; }
    }
}
