/*
 * Each node gets a random key that values, tooltips and lines share.
 */
namespace Discovery.Client.Components.Charts
{
    public class ColumnChartYAxisNode
    {
        public string Key { get; } = Guid.NewGuid().ToString();

        public string Label { get; set; }
    }
}
