using Discovery.BusinessLogic.Models;

namespace Discovery.Client.Components.CustomerManagement.DetailTrialVersionsTab;

/// <summary>
/// Reads the desktop trial status chosen in the grid filter, and gives the desktop status of a trial
/// from its base status: a trial that is set up (Pending) has its software downloaded.
/// </summary>
public static class DesktopTrialVersionsStatusExtensions
{
    public static bool DesktopTrialVersionsStatusFromString(string? value, out DesktopTrialVersionsStatus status)
    {
        return Enum.TryParse(value, false, out status) && Enum.IsDefined(status);
    }

    public static DesktopTrialVersionsStatus DesktopFromBaseStatus(this CustomerManagementDetailTrialVersionModel.TrialVersionStatus status)
    {
        return status == CustomerManagementDetailTrialVersionModel.TrialVersionStatus.Pending
            ? DesktopTrialVersionsStatus.Downloaded
            : DesktopTrialVersionsStatus.NotDownloaded;
    }
}
