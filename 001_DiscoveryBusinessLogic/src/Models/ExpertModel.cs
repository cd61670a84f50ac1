using Discovery.BusinessLogic.Attributes;

namespace Discovery.BusinessLogic.Models;

/// <summary>
/// The accounting firm a client asks to be associated with. Every field is required in the association form.
/// </summary>
public class ExpertModel
{
    private const string ClientResourceQualifiedName = "Components.ConsoleSaas.ClientExpertAssociation.ClientExpertAssociation";

    /// <summary>
    /// Firm number or name, as the client knows it.
    /// </summary>
    [LocalizedRequired("FieldFirmNameMandatory", ClientResourceQualifiedName)]
    public string? FirmName { get; set; }

    [LocalizedRequired("FieldFirstNameMandatory", ClientResourceQualifiedName)]
    public string? FirstName { get; set; }

    [LocalizedRequired("FieldLastNameMandatory", ClientResourceQualifiedName)]
    public string? LastName { get; set; }

    [LocalizedRequired("FieldEmailMandatory", ClientResourceQualifiedName)]
    [LocalizedEmail("FieldEmailInvalid", ClientResourceQualifiedName)]
    public string? Email { get; set; }
}
