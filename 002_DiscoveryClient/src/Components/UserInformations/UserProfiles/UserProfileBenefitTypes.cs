namespace Discovery.Client.Components.UserInformations.UserProfiles;

/// <summary>
/// Kinds of a profile benefit, as one bit each (Explode walks them from 1 upward).
/// </summary>
[System.Flags]
public enum UserProfileBenefitTypes
{
    Available = 1,
    New = 2,
    Incoming = 4,
    Planned = 8
}
