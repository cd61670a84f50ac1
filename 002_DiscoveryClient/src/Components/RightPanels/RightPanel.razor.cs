/*
 * Wraps a render fragment held by the view model in a right-panel div and toggles its visibility
 * with a "hidden" CSS class.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Discovery.ViewModels.ViewModel;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.RightPanels
{
    public class RightPanel : ViewBase<IRightPanelViewModel, object>
    {
        /// <summary>
        /// Starts hidden. The setter re-renders only when the value actually changes.
        /// </summary>
        private bool _hidden = true;
        public bool Hidden
        {
            get => _hidden;
            set
            {
                if (_hidden == value)
                {
                    return;
                }
                _hidden = value;
                base.StateHasChanged();
            }
        }
        public RenderFragment Content
        {
            get => ViewModel.Content;
            set
            {
                // Assigning non-null content unhides the panel. Assigning null leaves Hidden as it
                // is, but the panel still hides because HiddenClass also requires content.
                ViewModel.Content = value;
                if (value is not null) { Hidden = false; }
            }
        }

        /// <summary>
        /// Example: Hidden false with null content still gives "hidden".
        /// </summary>
        private string HiddenClass => ViewModel.Content != null && !Hidden ? string.Empty : "hidden";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "right-panel " + HiddenClass);
            if (ViewModel.Content != null)
            {
                builder.AddContent(2, ViewModel.Content);
            }
            builder.CloseElement();
        }
    }
}
