using Discovery.Dto.Enumerations;

namespace Discovery.Dto.Models.Profiles;

/// <summary>
/// Named profiles, for comparisons with <see cref="Helpers.ProfileHelper.ProfileFromString"/>.
/// </summary>
public static class Profiles
{
    /// <summary>
    /// The administrator of a client account.
    /// </summary>
    public const Profile Client_Admin = Profile.Admin;
}
