/*
 * Draws an SVG ring as two circles of the same radius: a full track, and a bar whose visible
 * length follows the step ratio. The bar uses a single dash as long as the circumference and
 * shifts it with a dash offset, so only the completed share of the ring shows. ChildContent is
 * placed in a separate div over the ring.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Discovery.Client.Shared
{
    /// <summary>
    /// A ring filled to CurrentStep out of TotalStep, with its content in the middle.
    /// </summary>
    public class ProgressCircle : ComponentBase
    {
        private const double Radius = 45;

        [Parameter] public int TotalStep { get; set; } = 1;
        [Parameter] public int CurrentStep { get; set; }
        [Parameter] public bool Animate { get; set; } = true;
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // With radius 45 this is about 282.74, the bar's full length in viewBox units.
            var circumference = 2 * Math.PI * Radius;
            // TotalStep of zero or less gives 0 and avoids a division by zero. The clamp caps
            // steps past the end at a full ring and negative steps at an empty one. For example, 3
            // of 4 gives 0.75.
            var ratio = TotalStep <= 0 ? 0 : Math.Clamp((double)CurrentStep / TotalStep, 0, 1);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", Animate ? "progress-circle animate" : "progress-circle");
            builder.OpenElement(2, "svg");
            builder.AddAttribute(3, "viewBox", "0 0 100 100");
            builder.OpenElement(4, "circle");
            builder.AddAttribute(5, "class", "progress-circle-track");
            builder.AddAttribute(6, "cx", "50");
            builder.AddAttribute(7, "cy", "50");
            // Invariant culture keeps numbers in SVG attributes free of culture-specific
            // formatting.
            builder.AddAttribute(8, "r", Radius.ToString(CultureInfo.InvariantCulture));
            builder.CloseElement();
            builder.OpenElement(9, "circle");
            builder.AddAttribute(10, "class", "progress-circle-bar");
            builder.AddAttribute(11, "cx", "50");
            builder.AddAttribute(12, "cy", "50");
            builder.AddAttribute(13, "r", Radius.ToString(CultureInfo.InvariantCulture));
            builder.AddAttribute(14, "stroke-dasharray", circumference.ToString("0.##", CultureInfo.InvariantCulture));
            // For 3 of 4 the offset is 282.74 × 0.25 ≈ 70.69, so three quarters of the ring is
            // drawn.
            builder.AddAttribute(15, "stroke-dashoffset", (circumference * (1 - ratio)).ToString("0.##", CultureInfo.InvariantCulture));
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "progress-circle-content");
            builder.AddContent(18, ChildContent);
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
