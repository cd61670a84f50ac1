namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A span of the day; only the time part of StartTime and EndTime counts.
/// </summary>
public class DateTimeRange
{
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
}
