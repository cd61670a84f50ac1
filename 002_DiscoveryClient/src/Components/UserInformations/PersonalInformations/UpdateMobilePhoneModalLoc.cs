namespace Discovery.Client.Components.UserInformations.PersonalInformations;

/// <summary>
/// Resource type of the mobile phone change texts, and the keys that the view reads by name.
/// </summary>
public class UpdateMobilePhoneModalLoc
{
    public const string Explanations = nameof(Explanations);
    public const string Password = nameof(Password);
}
