namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A trial version (SaaS demo or desktop trial) that the partner opened for a customer or a
/// prospect. The *From/*To dates and StatusAsString only hold the grid's filter values.
/// </summary>
public class CustomerManagementDetailTrialVersionModel
{
    /// <summary>
    /// Pending while the trial is set up and running; Done otherwise.
    /// </summary>
    public enum TrialVersionStatus
    {
        Pending,
        Done
    }

    public DateTime CreationDateUtc { get; set; }
    public DateTime TestStartDateUtc { get; set; }
    public DateTime TestEndDateUtc { get; set; }
    public string? ProspectCompanyName { get; set; }
    public string? CustomerEmail { get; set; }
    public string? SoftwareLabel { get; set; }
    public bool IsSetup { get; set; }
    public TrialVersionStatus Status => IsSetup ? TrialVersionStatus.Pending : TrialVersionStatus.Done;

    public string? StatusAsString { get; set; }
    public DateTime CreationDateUtcFrom { get; set; }
    public DateTime CreationDateUtcTo { get; set; }
    public DateTime TestStartDateUtcFrom { get; set; }
    public DateTime TestStartDateUtcTo { get; set; }
    public DateTime TestEndDateUtcFrom { get; set; }
    public DateTime TestEndDateUtcTo { get; set; }
}
