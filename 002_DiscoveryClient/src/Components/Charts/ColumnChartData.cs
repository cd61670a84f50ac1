/*
 * Holds everything a column chart needs, and its ToJson extension flattens it into an anonymous
 * object for the chart script. Series, tooltips and the line refer to Y-axis nodes through their
 * keys. Colors are turned into hex strings.
 */
using System.Drawing;
using System.Text;

namespace Discovery.Client.Components.Charts
{
    public class ColumnChartData
    {
        public string Title { get; set; }

        /// <summary>
        /// A new GUID per instance, sent to the script as xKey.
        /// </summary>
        public string XKey { get; } = Guid.NewGuid().ToString();

        public ColumnChartLineData Line { get; set; } = new ColumnChartLineData();
        public List<Color> Colors { get; set; } = ChartUtilities.DefaultColors().ToList();

        public List<ColumnChartTooltipData> Tooltips { get; set; }
        public List<ColumnChartSerieData> Series { get; set; }

        public bool IsEmpty() => (Series?.Count ?? 0) == 0;

        public bool IsBlurred { get; set; }
    }

    public static class ColumnChartDataExtensions
    {
        public static object ToJson(this ColumnChartData columnChartData)
        {
            var title = columnChartData.Title;
            var xKey = columnChartData.XKey;
            var line = columnChartData.Line.ToJson();
            var colors = columnChartData.Colors.Select(s => s.ToHexadecimal()).ToList();
            // Tooltips has no default, so it must be set before this runs.
            var tooltips = columnChartData.Tooltips.Select(s => s.ToJson()).ToList();
            // Bar labels come from the first series only, taken in the order of its values; with
            // no series the list is empty.
            var labels = columnChartData.Series.FirstOrDefault()?.Values.Select(s => s.Label).ToList() ?? new List<string>();
            var series = columnChartData.Series.Select(s => s.ToJson()).ToList();

            return new
            {
                title,
                xKey,
                line,
                colors,
                tooltips,
                labels,
                series,
                columnChartData.IsBlurred
            };
        }

        /// <summary>
        /// Alpha is dropped and each channel becomes two uppercase hex digits. For example, R 255,
        /// G 10, B 200 gives "#FF0AC8".
        /// </summary>
        public static string ToHexadecimal(this Color color)
        {
            var builder = new StringBuilder();
            builder.Append('#');
            builder.Append(color.R.ToString("X2"));
            builder.Append(color.G.ToString("X2"));
            builder.Append(color.B.ToString("X2"));
            return builder.ToString();
        }
    }
}
