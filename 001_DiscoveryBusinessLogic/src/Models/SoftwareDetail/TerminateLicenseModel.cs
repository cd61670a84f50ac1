using Discovery.BusinessLogic.Attributes;

namespace Discovery.BusinessLogic.Models.SoftwareDetail;

/// <summary>
/// A request to terminate the contract of one service of a licence (SoftwareAddons), with the
/// reason (a TerminateContractReason name) and a comment.
/// </summary>
public class TerminateLicenseModel
{
    private const string ClientResourceQualifiedName = "Components.SoftwareDetail.ManageLicenseModalContent";

    public SoftwareAddonsModel SoftwareAddons { get; set; } = new();
    [LocalizedRequired("FieldTerminateContractReasonMandatory", ClientResourceQualifiedName)]
    public string? TerminateContractReason { get; set; }
    public string? TerminateContractComment { get; set; }
}
