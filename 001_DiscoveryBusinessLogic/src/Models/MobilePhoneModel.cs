using Discovery.BusinessLogic.Attributes;

namespace Discovery.BusinessLogic.Models;

/// <summary>
/// Change of the mobile phone number: the current number, the new one typed twice, and the
/// password that confirms the change. The number's format is checked by the form's phone
/// validator.
/// </summary>
public class MobilePhoneModel
{
    private const string ResourceQualifiedName = "Discovery.Client.Components.UserInformations.PersonalInformations.UpdateMobilePhoneModalLoc";

    public string? ActualMobilePhone { get; set; }

    [LocalizedRequired("NewMobilePhoneMandatory", ResourceQualifiedName)]
    public string? NewMobilePhone { get; set; }

    [LocalizedRequired("ConfirmNewMobilePhoneMandatory", ResourceQualifiedName)]
    public string? ConfirmMobilePhone { get; set; }

    [LocalizedRequired("PasswordMandatory", ResourceQualifiedName)]
    public string? ActualPassword { get; set; }
}
