/*
 * Blazor component code-behind exposing a text label and a chip style as parameters set by the
 * parent.
 */
using Discovery.BusinessLogic.Enumerations;
using Microsoft.AspNetCore.Components;

namespace Discovery.Client.Components.Chip
{
    public partial class Chip : ComponentBase
    {
        [Parameter]
        public string Text { get; set; }
        [Parameter]
        public Style ChipStyle { get; set; }
    }
}
