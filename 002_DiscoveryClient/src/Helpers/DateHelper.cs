/*
 * Date utilities: a settable list of fixed days off, a whole-day countdown to a date, and a year's
 * two Easter-based dates.
 */
namespace Discovery.Client.Helpers;

public static class DateHelper
{
    /// <summary>
    /// Entries are day/month without leading zeros.
    /// </summary>
    public static string[] NationalDaysOff { get; set; } = new string[] { "1/1", "1/5", "8/5", "14/7", "15/8", "1/11", "11/11", "25/12" };

    public static int GetValidityDayCount(this DateTime date)
    {
        // Rounds partial days up from the current local time, so a date 1.2 days ahead gives 2 and
        // one half a day past gives 0.
        return (int)Math.Ceiling((date - DateTime.Now).TotalDays);
    }
    
    public static List<DateTime> GetDateMondayPaqueAndAscensionByYear(int year)
    {
        // Gregorian Easter computation; for 2024 it gives mois 3 and jours 31, which is 31 March.
        var a = year % 19;
        var b = year / 100;
        var c2 = year % 100;
        var d = b / 4;
        var e = b % 4;
        var f = (b + 8) / 25;
        var g = (b - f + 1) / 3;
        var h = ((19 * a) + b - d - g + 15) % 30;
        var i = c2 / 4;
        var k = c2 % 4;
        var l = (32 + (2 * e) + (2 * i) - h - k) % 7;
        var m = (a + (11 * h) + (22 * l)) / 451;
        var mois = ((h + l - (7 * m) + 114) / 31);
        var jours = ((h + l - (7 * m) + 114) % 31) + 1;

        DateTime dateMondayPaque = new DateTime(year, mois, jours);
        DateTime dateMondayPaque1 = dateMondayPaque.AddDays(1);
        DateTime dateMondayPaque2 = dateMondayPaque.AddDays(39);
        // Easter plus 39 days comes first, then Easter Monday; 2024 returns 9 May, then 1 April.
        return new List<DateTime>() { dateMondayPaque2, dateMondayPaque1 }; 
    }
}
