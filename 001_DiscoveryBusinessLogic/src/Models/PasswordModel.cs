using Discovery.BusinessLogic.Attributes;

namespace Discovery.BusinessLogic.Models;

/// <summary>
/// Change of the login password: the current one, and the new one typed twice. The new password
/// must follow the password rules.
/// </summary>
public class PasswordModel
{
    private const string ResourceQualifiedName = "Discovery.Client.Components.UserInformations.PersonalInformations.UpdatePasswordModal";

    [LocalizedRequired("FieldActualPasswordMandatory", ResourceQualifiedName)]
    public string? ActualPassword { get; set; }

    [LocalizedRequired("FieldNewPasswordMandatory", ResourceQualifiedName)]
    [LocalizedPasswordRule("FieldPasswordRule", ResourceQualifiedName)]
    public string? Password { get; set; }

    [LocalizedRequired("FieldConfirmPasswordMandatory", ResourceQualifiedName)]
    [LocalizedCompare(nameof(Password), "FieldConfirmPasswordDifferent", ResourceQualifiedName)]
    public string? ConfirmPassword { get; set; }
}
