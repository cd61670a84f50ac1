using Discovery.BusinessLogic.Attributes;
using Discovery.BusinessLogic.Enumerations;
using Discovery.Dto.Enumerations;
using Discovery.Dto.Helpers;

namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A user (login) of the account and the contact behind it. Roles are kept in AllProfiles;
/// Profile is the user's main profile, read from and written into that list.
/// </summary>
public class UserModel
{
    private const string ResourceQualifiedName = "Discovery.Client.Components.Users.CreateUser";

    /// <summary>
    /// Identifier of the login in the sign-in service.
    /// </summary>
    public string? Id { get; set; }

    public string? PcfCode { get; set; }
    public int ContactId { get; set; }

    /// <summary>
    /// "M" or "MME".
    /// </summary>
    public string? Civility { get; set; }

    [LocalizedRequired("FieldFirstNameMandatory", ResourceQualifiedName)]
    public string? FirstName { get; set; }

    [LocalizedRequired("FieldLastNameMandatory", ResourceQualifiedName)]
    public string? LastName { get; set; }

    [LocalizedRequired("FieldEmailMandatory", ResourceQualifiedName)]
    [LocalizedEmail("FieldEmailInvalid", ResourceQualifiedName)]
    public string? Email { get; set; }

    public string? ProfessionalPhoneNumber { get; set; }
    public string? CellPhoneNumber { get; set; }

    /// <summary>
    /// Every role of the user, as role strings.
    /// </summary>
    public List<string> AllProfiles { get; set; } = new();

    /// <summary>
    /// Profile chosen while the user is being edited, before it is saved.
    /// </summary>
    public string? NewProfile { get; set; }

    public UserStatus Status { get; set; }
    public bool IsPrimaryContact { get; set; }

    /// <summary>
    /// A new user must accept the legal terms (checked) to be created.
    /// </summary>
    [LocalizedRequired("FieldAcceptLegalTermsMandatory", ResourceQualifiedName)]
    public bool AcceptLegalTerms { get; set; }

    /// <summary>
    /// Selection state in the users list.
    /// </summary>
    public bool Selected { get; set; }

    public string? UserType { get; set; }
    public int BackupSubscriptionCount { get; set; }

    /// <summary>
    /// The companies of the account (the sign-in and the web API give none: the list stays empty).
    /// </summary>
    public List<UserCompanyModel> Companies { get; set; } = new();

    public string CompleteName => $"{FirstName} {LastName}".Trim();

    /// <summary>
    /// The first role of AllProfiles that names a known profile, or "Unknown" when there is none.
    /// Setting it replaces every known profile of AllProfiles by the new one; other roles stay.
    /// </summary>
    public string Profile
    {
        get => AllProfiles?.FirstOrDefault(ProfileHelper.IsRightProfile) ?? nameof(Dto.Enumerations.Profile.Unknown);
        set
        {
            AllProfiles ??= new List<string>();
            AllProfiles.RemoveAll(ProfileHelper.IsRightProfile);
            if (ProfileHelper.IsRightProfile(value))
            {
                AllProfiles.Insert(0, value);
            }
        }
    }

    public bool IsAdmin => HasAnyProfile(Dto.Enumerations.Profile.Discovery_Administrator, Dto.Enumerations.Profile.Admin, Dto.Enumerations.Profile.Administrator);
    public bool IsAccounting => HasAnyProfile(Dto.Enumerations.Profile.Discovery_Accounting, Dto.Enumerations.Profile.Accounting);
    public bool IsSales => HasAnyProfile(Dto.Enumerations.Profile.Discovery_Sales, Dto.Enumerations.Profile.Commercial);
    public bool IsTechnical => HasAnyProfile(Dto.Enumerations.Profile.Discovery_Technical);
    public bool IsTechnicalSales => HasAnyProfile(Dto.Enumerations.Profile.Discovery_TechnicalSales);

    /// <summary>
    /// Empties what a form fills in (identity, phones, profiles, legal terms).
    /// </summary>
    public void Reset()
    {
        Civility = FirstName = LastName = Email = ProfessionalPhoneNumber = CellPhoneNumber = NewProfile = null;
        AllProfiles = new List<string>();
        AcceptLegalTerms = false;
    }

    private bool HasAnyProfile(params Profile[] profiles)
    {
        return AllProfiles is not null
               && AllProfiles.Any(role => profiles.Any(p => string.Equals(role, ProfileHelper.ProfileToString(p), StringComparison.OrdinalIgnoreCase)));
    }
}
