/*
 * Five styles: Success 0, Error 1, Info 2, Warning 3 and Primary 4.
 */
namespace Discovery.BusinessLogic.Enumerations;

public enum Style
{
    Success, Error, Info, Warning,
    Primary,
}
