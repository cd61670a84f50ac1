using Discovery.BusinessLogic.Attributes;

namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A contact request (call-back, appointment with a reseller, an expert or the sales team): how to
/// reach the customer, the licence concerned (digits only; may be left empty) and the request.
/// </summary>
public class ContactsModel
{
    private const string ClientResourceQualifiedName = "Components.Ressources.Contacts.ContactsCreateModalContent";

    [LocalizedRequired("FieldPhoneNumberMandatory", ClientResourceQualifiedName)]
    public string? PhoneNumber { get; set; }
    [LocalizedRequired("FieldEmailMandatory", ClientResourceQualifiedName)]
    [LocalizedEmail("FieldEmailInvalid", ClientResourceQualifiedName)]
    public string? Email { get; set; }
    public string? LicenceNumber { get; set; }
    [LocalizedRequired("FieldCommentariesMandatory", ClientResourceQualifiedName)]
    public string? Commentaries { get; set; }
}
