using Discovery.BusinessLogic.Models;

namespace Discovery.Client.Components.CustomerManagement.DetailTrialVersionsTab;

/// <summary>
/// Reads the SaaS trial status chosen in the grid filter, and gives the SaaS status of a trial from
/// its base status: a trial that is set up (Pending) has its folder created.
/// </summary>
public static class SaasTrialVersionsStatusExtensions
{
    public static bool SaasTrialVersionsStatusFromString(string? value, out SaasTrialVersionsStatus status)
    {
        return Enum.TryParse(value, false, out status) && Enum.IsDefined(status);
    }

    public static SaasTrialVersionsStatus SaasFromBaseStatus(this CustomerManagementDetailTrialVersionModel.TrialVersionStatus status)
    {
        return status == CustomerManagementDetailTrialVersionModel.TrialVersionStatus.Pending
            ? SaasTrialVersionsStatus.FolderCreated
            : SaasTrialVersionsStatus.FolderNotCreated;
    }
}
