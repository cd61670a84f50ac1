using Discovery.BusinessLogic.Attributes;

namespace Discovery.BusinessLogic.Models;

/// <summary>
/// Change of the login e-mail: the current address, the new one typed twice, and the password that
/// confirms the change.
/// </summary>
public class EmailModel : IUpdateModel
{
    private const string ResourceQualifiedName = "Discovery.Client.Components.UserInformations.PersonalInformations.UpdateEmailModalLoc";

    public string ActualEmail { get; set; } = string.Empty;

    [LocalizedRequired("FieldNewEmailMandatory", ResourceQualifiedName)]
    [LocalizedEmail("FieldEmailInvalid", ResourceQualifiedName)]
    public string? NewEmail { get; set; }

    [LocalizedRequired("FieldConfirmNewEmailMandatory", ResourceQualifiedName)]
    public string? ConfirmEmail { get; set; }

    [LocalizedRequired("FieldPasswordMandatory", ResourceQualifiedName)]
    public string? ActualPassword { get; set; }
}
