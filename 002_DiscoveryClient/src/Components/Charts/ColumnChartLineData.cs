/*
 * Settings for an optional line drawn over the columns. It is tied to one Y-axis node by key, and
 * its color is sent as hex.
 */
using System.Drawing;

namespace Discovery.Client.Components.Charts
{
    public class ColumnChartLineData
    {
        public ColumnChartYAxisNode YAxisNode { get; set; }

        /// <summary>
        /// Null when no node is set.
        /// </summary>
        public string YKey => YAxisNode?.Key;

        public bool Enabled { get; set; }

        public Color Color { get; set; } = ChartUtilities.DefaultLineColor();

        public int StrokeWidth { get; set; } = 3;
    }

    public static class ColumnChartLineDataExtensions
    {
        public static object ToJson(this ColumnChartLineData line) => new { line.Enabled, line.YKey, Color = line.Color.ToHexadecimal(), StrokeWidth = line.StrokeWidth };
    }
}
