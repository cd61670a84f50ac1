/*
 * Opening time units: Day is 0 and Month is 1.
 */
namespace Discovery.BusinessLogic.Models;

public enum OpeningTimeTypes
{
    Day,
    Month
}
