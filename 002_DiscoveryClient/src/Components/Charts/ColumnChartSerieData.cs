/*
 * One group of column values under an X-axis label, with a plain JSON projection.
 */
namespace Discovery.Client.Components.Charts
{
    public class ColumnChartSerieData
    {
        public string XAxisLabel { get; set; }

        public List<ColumnChartSerieValueData> Values { get; set; }
    }

    public static class ColumnChartSerieDataExtensions
    {
        /// <summary>
        /// Values must be non-null, since each is projected.
        /// </summary>
        public static object ToJson(this ColumnChartSerieData serie) => new
        {
            serie.XAxisLabel,
            Values = serie.Values.Select(s => s.ToJson()).ToList()
        };
    }
}
