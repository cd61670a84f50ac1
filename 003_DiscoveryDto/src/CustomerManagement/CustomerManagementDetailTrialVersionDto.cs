namespace Discovery.Dto.CustomerManagement;

/// <summary>
/// A trial version (SaaS demo or desktop trial) that the partner opened for a customer or a
/// prospect. IsSetup tells that the trial is set up (folder created, software downloaded).
/// </summary>
public class CustomerManagementDetailTrialVersionDto
{
    public DateTime CreationDateUtc { get; set; }
    public DateTime TestStartDateUtc { get; set; }
    public DateTime TestEndDateUtc { get; set; }
    public string? ProspectCompanyName { get; set; }
    public string? CustomerEmail { get; set; }
    public string? SoftwareLabel { get; set; }
    public bool IsSetup { get; set; }
}
