/*
 * Holds a circular chart's settings and slices and flattens them into an anonymous object for the
 * JavaScript side. The defaults cover the central label template, a 40 percent inner radius, the
 * slice label template and the default palette.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Discovery.Client.Components.Charts;

public class CircularChartData
{
    public string? Title { get; set; }
    public string CentralLabel { get; set; } = "{value.sum}€";
    public int InnerRadiusPercent { get; set; } = 40;
    public string? Tooltip { get; set; }
    public string LabelTemplate { get; set; } = "{category}<br/><b>{value.percent.formatNumber('###.')}%</b>";
    public List<CircularChartSliceData>? Slices { get; set; }
    public List<Color> Colors { get; set; } = ChartUtilities.DefaultColors().ToList();
    /// <summary>
    /// A null Slices list and an empty one both count as empty.
    /// </summary>
    public bool IsEmpty()
    {
        return (Slices?.Count ?? 0) == 0;
    }
    public bool IsBlurred { get; set; }
    public string DataCorruptionMessage { get; set; }
}

public static class CircularChartDataExtensions
{
    /// <summary>
    /// Colors become hexadecimal strings, and each slice uses its own ToJson. Slices must be
    /// non-null here, which the chart component ensures by checking IsEmpty first.
    /// </summary>
    public static object ToJson(this CircularChartData data)
    {
        return new
        {
            Title = data.Title,
            CentralLabel = data.CentralLabel,
            InnerRadiusPercent = data.InnerRadiusPercent,
            Tooltip = data.Tooltip,
            LabelTemplate = data.LabelTemplate,
            Colors = data.Colors.Select(s => s.ToHexadecimal()).ToList(),
            Slices = data.Slices.Select(s => s.ToJson()).ToList(),
            IsBlurred = data.IsBlurred,
            DataCorruptionMessage = data.DataCorruptionMessage
        };
    }
}
