/*
 * Renders a round notification button for the top bar with the count from the view model, a
 * notifications icon and, on desktop, a localized tooltip. A configuration check read once through
 * DeliveryHelper decides whether the button is inactive. An inactive button ignores clicks, hides
 * the count and gets an "inactive" class. Clicking an active button flips Selected, which
 * re-renders, and passes DetailTemplate to the Clicked callback so a parent can show it as detail
 * content.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using Discovery.BusinessLogic.Helper;
using Privivan.Blazor.Components.Icon;
using Discovery.ViewModels.ViewModel;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;
using Discovery.Client.Components.Tooltip;

namespace Discovery.Client.Components
{
    public class NotificationWidget : ViewBase<INotificationWidgetViewModel, object>
    {
        /// <summary>
        /// Backing field for Selected; it starts false, so the count badge shows on the first
        /// render of an active widget.
        /// </summary>
        private bool _selected;
        /// <summary>
        /// Null until Inactive is first read, then holds the cached answer for the life of the
        /// component.
        /// </summary>
        private bool? _inactive;

        [Inject] private IStringLocalizer<NotificationWidget> Loc { get; set; }

        [Inject] private IConfiguration Configuration { get; set; }


        [Parameter] public EventCallback<RenderFragment> Clicked { get; set; }

        [Parameter] public RenderFragment DetailTemplate { get; set; }

        public string CtaClass => MediaQueries.IsMobile ? "cta-2" : "cta-3";

        /// <summary>
        /// Computed on first access and cached through ??=, so configuration is consulted at most
        /// once per instance and later configuration changes are not picked up.
        /// </summary>
        private bool Inactive =>
            _inactive ??=
                !DeliveryHelper.CanDisplayCode(BatchSets.GroupeOrg, Configuration);

        private string InactiveClass => Inactive ? "inactive" : string.Empty;

        public bool Selected
        {
            get => _selected;
            set
            {
                // Returns early when the value is unchanged, so setting the same value does not
                // trigger a render.
                if (_selected == value)
                    return;

                _selected = value;
                StateHasChanged();
            }
        }

        private string SelectedClass => Selected ? "selected" : string.Empty;

        private void OnClick(MouseEventArgs a)
        {
            if (Inactive)
                return;

            // Toggles before raising Clicked, so a parent handler already sees the new state; for
            // example false becomes true, and the count badge disappears on the next render.
            Selected = !Selected;

            if (Clicked.HasDelegate)
                Clicked.InvokeAsync(DetailTemplate);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "material-icons btn-round m " + CtaClass + " notification-widget " + InactiveClass);
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));

            // The count badge appears only for a widget that is both active and unselected.
            if (!Selected && !Inactive)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "notification-widget-count");
                builder.AddContent(5, ViewModel.NotificationCountDisplay);
                builder.CloseElement();
            }

            // Any layout that is not desktop gets the bare icon without a tooltip, including
            // layouts that are not mobile either.
            if (MediaQueries.IsDesktop)
            {
                builder.OpenComponent<DiscoveryIconTooltip>(6);
                builder.AddAttribute(7, "CssClassDivIcon", "input-text-icon-blue-in");
                builder.AddAttribute(8, "CssClassTooltipPosition", "bottom");
                builder.AddAttribute(9, "CssClassContent", "align-center");
                builder.AddAttribute(10, "TooltipContent", (string)Loc["NotificationTooltipText"]);
                builder.AddAttribute(11, "Icon", (RenderFragment)(iconBuilder =>
                    iconBuilder.AddContent(12, IconsManager.GetSvg(Icons.Notifications))));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "input-text-icon-blue-in");
                builder.AddContent(15, IconsManager.GetSvg(Icons.Notifications));
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
