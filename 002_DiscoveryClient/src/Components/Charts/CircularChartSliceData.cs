/*
 * Describes one chart slice (key, label, numeric value, legend text) and maps it to an anonymous
 * object with the same four fields for serialization.
 */
namespace Discovery.Client.Components.Charts;

public class CircularChartSliceData
{
    public string? Key { get; set; }
    public string? Label { get; set; }
    public double Value { get; set; }
    public string? Legend { get; set; }
}

public static class CircularChartSliceDataExtensions
{
    public static object ToJson(this CircularChartSliceData data)
    {
        return new
        {
            Key = data.Key,
            Label = data.Label,
            Value = data.Value,
            Legend = data.Legend
        };
    }
}
