namespace Discovery.BusinessLogic.Models;

/// <summary>
/// When a service can be reached: a day of the week (OpeningTimeType Day, DayOfWeek) or a month
/// (OpeningTimeType Month, Month 1-12), with its opening hours.
/// </summary>
public class OpeningTime
{
    public OpeningTimeTypes OpeningTimeType { get; set; }
    public DayOfWeek DayOfWeek { get; set; }
    public int Month { get; set; }
    public DateTimeRange[] OpeningTimeRanges { get; set; } = Array.Empty<DateTimeRange>();
}
