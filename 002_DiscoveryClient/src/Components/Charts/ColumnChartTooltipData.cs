/*
 * A tooltip tied to a Y-axis node by key, with a position and text alignment. Both enums are sent
 * as lower-case names.
 */
namespace Discovery.Client.Components.Charts
{
    public class ColumnChartTooltipData
    {
        public ColumnChartYAxisNode YAxisNode { get; set; }

        public string YKey => YAxisNode.Key;

        public Positions Position { get; set; } = Positions.Vertical;

        public string Content { get; set; }

        public TextAligns TextAlign { get; set; } = TextAligns.Middle;

        public enum Positions
        {
            Horizontal,
            Vertical,
            Left,
            Right,
            Up,
            Down
        }

        public enum TextAligns
        {
            Left,
            Middle,
            Right
        }
    }

    public static class ColumnChartTooltipDataExtensions
    {
        /// <summary>
        /// For example, Positions.Vertical becomes "vertical" and TextAligns.Middle becomes
        /// "middle".
        /// </summary>
        public static object ToJson(this ColumnChartTooltipData tooltip) => new { tooltip.YKey, Position = tooltip.Position.ToString().ToLower(), tooltip.Content, TextAlign = tooltip.TextAlign.ToString().ToLower() };
    }
}
