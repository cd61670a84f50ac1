/*
 * Downloaded is 0, so an unset field of this type reads as Downloaded.
 */
namespace Discovery.BusinessLogic.Models;

public enum DesktopTrialVersionsStatus
{
    Downloaded,
    NotDownloaded
}
