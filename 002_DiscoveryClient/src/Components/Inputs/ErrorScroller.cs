/*
 * Provides an ErrorScrollerHandle to descendant components as a cascading value. Setting IsFixed
 * in the constructor makes receivers take the value once, without subscribing to changes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Discovery.Client.Components.Inputs.Validations;

namespace Discovery.Client.Components.Inputs
{
    public class ErrorScroller : CascadingValue<ErrorScrollerHandle>
    {
        [Inject] private IJSRuntime jSRuntime { get; set; }

        public ErrorScroller()
        {
            IsFixed = true;
        }
    }
}
