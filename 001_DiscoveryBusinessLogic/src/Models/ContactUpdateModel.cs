using Discovery.BusinessLogic.Attributes;
using Privivan.Authentification.Dtos;

namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A request to change a customer's details (RequestType: what changes), sent by a partner for
/// the customer CustomerPcfCode, with the requester's contact details.
/// </summary>
public class ContactUpdateModel
{
    private const string ClientResourceQualifiedName = "Components.CustomerManagement.DetailInformationsTab.ContactUpdateRequestModalContent";

    public string? RequestType { get; set; }
    public string? RequestReason { get; set; }
    [LocalizedRequired("FieldContactUpdateMessageMandatory", ClientResourceQualifiedName)]
    public string? ContactUpdateMessage { get; set; }
    public string? CustomerPcfCode { get; set; }
    public string? PcfCode { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? Email { get; set; }
    [LocalizedRequired("FieldPhoneMandatory", ClientResourceQualifiedName)]
    public string? Phone { get; set; }
    public TierType TierType { get; set; }
}
