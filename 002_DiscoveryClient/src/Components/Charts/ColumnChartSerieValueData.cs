/*
 * One column value tied to a Y-axis node. Its key and label come from that node, so the node must
 * be set.
 */
namespace Discovery.Client.Components.Charts
{
    public class ColumnChartSerieValueData
    {
        public ColumnChartYAxisNode YAxisNode { get; set; }

        public string YKey => YAxisNode.Key;

        public string Label => YAxisNode.Label;

        public double Value { get; set; }
    }

    public static class ColumnChartSerieValueDataExtensions
    {
        public static object ToJson(this ColumnChartSerieValueData serieValue) => new { serieValue.YKey, serieValue.Value };
    }
}
