using Discovery.BusinessLogic.Attributes;

namespace Discovery.BusinessLogic.Models;

/// <summary>
/// Assigns an e-learning course (TierServiceId, ArtFormParcoursId) of the account PcfCode to one
/// of its contacts. EmailAppCall is the e-mail of the user who makes the assignment.
/// StringContactId is ContactId as the contact list edits it: empty while no contact is chosen.
/// </summary>
public class ElearningAssignementModel
{
    private const string ClientResourceQualifiedName = "Components.ElearningManager.ElearningManager";

    public string? PcfCode { get; set; }
    public int TierServiceId { get; set; }
    public string? ArtFormParcoursId { get; set; }
    public string? EmailAppCall { get; set; }
    public int ContactId { get; set; }

    [LocalizedRequired("FieldContactMandatory", ClientResourceQualifiedName)]
    public string? StringContactId
    {
        get => ContactId == 0 ? null : ContactId.ToString();
        set => ContactId = int.TryParse(value, out int contactId) ? contactId : 0;
    }
}
