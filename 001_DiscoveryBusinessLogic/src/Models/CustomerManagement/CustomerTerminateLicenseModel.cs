using Discovery.BusinessLogic.Attributes;

namespace Discovery.BusinessLogic.Models.CustomerManagement;

/// <summary>
/// A partner's request to terminate the contracts of the ticked licences of its customers, with
/// the reason (a TerminateContractReason name) and a comment.
/// </summary>
public class CustomerTerminateLicenseModel
{
    private const string ClientResourceQualifiedName = "Components.CustomerManagement.CustomerManagementTerminateContractModalContent";

    public List<CompanySoftwareLicenseModel> CompaniesLicenses { get; set; } = new();
    [LocalizedRequired("FieldTerminateContractReasonMandatory", ClientResourceQualifiedName)]
    public string? TerminateContractReason { get; set; }
    public string? TerminateContractComment { get; set; }
}
