using Discovery.Dto.Enumerations;

namespace Discovery.Dto.Helpers;

/// <summary>
/// Conversions between <see cref="Profile"/> values and the role strings that carry them.
/// </summary>
public static class ProfileHelper
{
    /// <summary>
    /// The role string of a profile is its enum name, e.g. Discovery_Sales gives "Discovery_Sales".
    /// </summary>
    public static string ProfileToString(Profile profile)
    {
        return profile.ToString();
    }

    /// <summary>
    /// Parses a role string, ignoring case. Null, empty, numeric or unknown strings give
    /// <see cref="Profile.Unknown"/>.
    /// </summary>
    public static Profile ProfileFromString(string? profile)
    {
        if (string.IsNullOrWhiteSpace(profile) || int.TryParse(profile, out _))
        {
            return Profile.Unknown;
        }

        return Enum.TryParse(profile.Trim(), true, out Profile result) && Enum.IsDefined(result)
            ? result
            : Profile.Unknown;
    }

    /// <summary>
    /// True when the string is exactly (case-sensitive) the name of a known profile other than
    /// Unknown.
    /// </summary>
    public static bool IsRightProfile(string? profile)
    {
        return !string.IsNullOrEmpty(profile)
               && Enum.GetNames<Profile>().Contains(profile)
               && profile != nameof(Profile.Unknown);
    }
}
