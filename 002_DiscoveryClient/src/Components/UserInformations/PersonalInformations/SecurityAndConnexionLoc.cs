namespace Discovery.Client.Components.UserInformations.PersonalInformations;

/// <summary>
/// Resource type of the security and connexion texts, and the keys that other views read from it.
/// </summary>
public class SecurityAndConnexionLoc
{
    public const string Email_Update_Title = nameof(Email_Update_Title);
    public const string Password_Update_Title = nameof(Password_Update_Title);
    public const string MobilePhone_Update_Title = nameof(MobilePhone_Update_Title);
}
