/*
 * Holds shared constants; one day is 86,400 seconds (24 × 60 × 60).
 */
namespace Discovery.BusinessLogic.Helper;

public static class ConstantHelper
{
    public static class Time
    {
        public const int OneDayInSecond = 24 * 60 * 60;
    }
}
