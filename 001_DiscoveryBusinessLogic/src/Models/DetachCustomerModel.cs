using Discovery.BusinessLogic.Attributes;
using Discovery.BusinessLogic.Services;
using Privivan.Authentification.Dtos;

namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A request to detach customers from the partner: the customers (code, company name) with
/// their licence numbers, the reason, and the requester's contact details.
/// </summary>
public class DetachCustomerModel
{
    private const string ClientResourceQualifiedName = "Components.CustomerManagement.CustomerDetachmentModalContent";

    public Dictionary<(string PcfCode, string CompanyName), List<int>> CompaniesLicenses { get; set; } = new();
    [LocalizedRequired("FieldReasonMandatory", ClientResourceQualifiedName)]
    public string? Reason { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? PcfCode { get; set; }
    public string? Email { get; set; }
    [LocalizedRequired("FieldPhoneMandatory", ClientResourceQualifiedName)]
    public string? Phone { get; set; }
    public TierType TierType { get; set; }
    public SaasTierType SaasTierType { get; set; }
}
