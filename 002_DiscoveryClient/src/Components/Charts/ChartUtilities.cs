/*
 * Supplies a fixed five-color palette for chart series and a separate single color for lines.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Discovery.Client.Components.Charts;

public static class ChartUtilities
{
    /// <summary>
    /// Yields lazily in the same order on each enumeration; CircularChartData copies it with ToList
    /// so each instance owns its list.
    /// </summary>
    public static IEnumerable<Color> DefaultColors()
    {
        yield return Color.FromArgb(123, 203, 179); // Light Green
        yield return Color.FromArgb(103, 183, 220); // Blue
        yield return Color.FromArgb(103, 148, 220); // Dark Blue
        yield return Color.FromArgb(103, 113, 220); // Indigo
        yield return Color.FromArgb(157, 114, 206); // Purple
    }

    public static Color DefaultLineColor()
    {
        return Color.FromArgb(245, 181, 56); // Orange
    }
}
