/*
 * Renders a Blazor donut-chart container and leaves the drawing to a JavaScript function, passing
 * it the chart data after rendering. The render tree has an outer sized div, an inner div and an
 * empty legend div. The inner div takes a per-instance GUID id and shows a loader while Data is
 * null, or the empty-data message when there are no slices. The legend div's id is built from the
 * same GUID. OnAfterRender then sends that id and the serialized data to setupCircularChart
 * through the in-process JS runtime, so the script can find both containers by id.
 */
using System;
using System.Text;
using Discovery.Client.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Discovery.Client.Components.Charts;

public class CircularChart : ComponentBase
{
    [Inject] private IJSRuntime JSRuntime { get; set; }
    /// <summary>
    /// Unique per component instance, so several charts on one page get distinct element ids; it
    /// also forms the legend id suffix.
    /// </summary>
    private readonly string _id = Guid.NewGuid().ToString();

    [Parameter] public string EmptyDataMessage { get; set; } = "Pas de donnée";

    [Parameter] public CircularChartData? Data { get; set; }

    [Parameter] public string? Width { get; set; }

    [Parameter] public string? MinWidth { get; set; }

    [Parameter] public string? MaxWidth { get; set; }

    [Parameter] public string? Height { get; set; }

    [Parameter] public string? MinHeight { get; set; }

    [Parameter] public string? MaxHeight { get; set; }

    [Parameter] public bool IsBlurred { get; set; } = false;
    
    /// <summary>
    /// An explicit Width or Height overrides its min/max pair, and empty strings count as unset;
    /// e.g. Width null, MinWidth "200px", Height "300px" gives "min-width:200px;height:300px;".
    /// </summary>
    private string StyleString
    {
        get
        {
            var builder = new StringBuilder();

            if (string.IsNullOrEmpty(Width))
            {
                if (!string.IsNullOrEmpty(MinWidth))
                {
                    AppendStyle("min-width", MinWidth, builder);
                }

                if (!string.IsNullOrEmpty(MaxWidth))
                {
                    AppendStyle("max-width", MaxWidth, builder);
                }
            }
            else
            {
                AppendStyle("width", Width, builder);
            }

            if (string.IsNullOrEmpty(Height))
            {
                if (!string.IsNullOrEmpty(MinHeight))
                {
                    AppendStyle("min-height", MinHeight, builder);
                }

                if (!string.IsNullOrEmpty(MaxHeight))
                {
                    AppendStyle("max-height", MaxHeight, builder);
                }
            }
            else
            {
                AppendStyle("height", Height, builder);
            }

            return builder.ToString();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "disco-chart circular");
        builder.AddAttribute(2, "style", StyleString);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "disco-chart-sub");
        builder.AddAttribute(5, "id", _id);
        // Null Data is treated as still loading; when Data has slices, the inner div is left empty
        // for the script to fill.
        if (Data == null)
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "center-wrapper");
            builder.OpenComponent<Loader>(8);
            builder.CloseComponent();
            builder.CloseElement();
        }
        else if (Data.IsEmpty())
        {
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "center-wrapper");
            builder.OpenElement(11, "div");
            builder.AddContent(12, EmptyDataMessage);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "disco-chart-legend-wrapper");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "id", "disco-chart-legend_" + _id);
        builder.AddAttribute(17, "class", "disco-chart-legend");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    protected override void OnAfterRender(bool firstRender)
    {
        // Skipped on the first render; only later renders with at least one slice call into JS.
        if (!firstRender && Data != null && !Data.IsEmpty())
        {
            // The flag is written onto the Data instance itself, so it stays set there; when
            // IsBlurred is false, Data's own flag is left unchanged.
            if (IsBlurred)
            {
                Data.IsBlurred = IsBlurred;
                Data.DataCorruptionMessage = "Données incomplètes, correctif à venir";
            }
            (JSRuntime as IJSInProcessRuntime)!.InvokeVoid("setupCircularChart", _id, Data.ToJson());
        }
    }

    /// <summary>
    /// Writes one declaration in key:value; form, so consecutive calls concatenate with no extra
    /// separator.
    /// </summary>
    private static void AppendStyle(string key, string value, StringBuilder builder)
    {
        builder.Append(key);
        builder.Append(':');
        builder.Append(value);
        builder.Append(';');
    }
}
