/*
 * Renders one clickable card that shows a nullable count with an icon and text, and takes part in
 * selection run by the enclosing QuickAccessGroup, which it gets as a cascading parameter. A null
 * Value means the count is still loading: the card shows "-" and can't be clicked, and a zero
 * count is unclickable too. Clicking hands the card to the group. The group flips IsSelected, and
 * that flag drives the selected CSS class and the filled icon. SetValue and Refresh let outside
 * code push a count or force a rerender.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Privivan.Blazor.Components.Icon;

namespace Discovery.Client.Components.QuickAccessCard
{
    public partial class QuickAccessCard : ComponentBase, IQuickAccessCard
    {
        [CascadingParameter]
        public QuickAccessGroup QuickAccessGroup { get; set; }

        [Parameter]
        public string Name { get; set; }

        [Parameter]
        public Icons Icon { get; set; }

        [Parameter]
        public int? Value { get; set; }

        [Parameter]
        public MarkupString Text { get; set; }

        [Parameter]
        public EventCallback OnClick { get; set; }

        public bool IsSelected { get; set; } = false;

        public bool IsLoading => !Value.HasValue;

        /// <summary>
        /// Hidden when the count is missing or zero: null gives true, 0 gives true, 5 gives false.
        /// </summary>
        public bool IsHidden => (Value.HasValue ? Value.Value == 0 : true);

        private string SelectedClass
        {
            get
            {
                if (IsSelected)
                {
                    return "quick-access-card-selected";
                }

                return string.Empty;
            }
        }

        private IconStyle IconStyle
        {
            get
            {
                if (IsSelected)
                {
                    return IconStyle.Filled;
                }

                return IconStyle.Outlined;
            }
        }

        private string ValueToString
        {
            get
            {
                if (Value.HasValue)
                {
                    return Value.ToString();
                }
                
                return "-";
            }
        }
        
        /// <summary>
        /// With a null Value, the lifted comparison Value == 0 is false, so the loading case is
        /// covered only by IsLoading.
        /// </summary>
        private bool Unclickable => (IsLoading || Value == 0);

        private string UnclickableCssClass
        {
            get
            {
                if (Unclickable)
                {
                    return "unclickable";
                }

                return string.Empty;
            }
        }

        private void InternalOnClick()
        {
            if (Unclickable)
            {
                return;
            }

            // If this card is already active, the group resets it instead, so a second click
            // clears the selection.
            QuickAccessGroup.SetActiveCard(this);

            if (OnClick.HasDelegate)
            {
                OnClick.InvokeAsync();
            }    
        }

        public void Refresh()
        {
            StateHasChanged();
        }

        public void SetValue(int value)
        {
            // Setting the property from code is not a parameter change from the parent, so
            // StateHasChanged is called explicitly to rerender.
            Value = value;
            StateHasChanged();
        }
    }
}
