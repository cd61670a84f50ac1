// Stand-in for the web API's database: the SaaS collaborators of a tier (its users), their seats and their folder assignments.
using Discovery.Dto.Saas;

namespace DiscoveryServer.Store;

public partial class DataStore
{
    /// <summary>The tier's seats (a tier with none seeded has no seat to give).</summary>
    public StoredSaasSeats SeatsOf(string? pcfCode)
    {
        if (Data.SaasSeats.FirstOrDefault(s => SameTier(s.PcfCode, pcfCode)) is { } seats)
        {
            return seats;
        }

        seats = new StoredSaasSeats { PcfCode = pcfCode ?? "" };
        Data.SaasSeats.Add(seats);
        return seats;
    }

    public bool HoldsSaasSeat(string? email)
        => FindUserByEmail(email) is { } user && SeatsOf(user.User.PcfCode).Emails.Contains(email!, StringComparer.OrdinalIgnoreCase);

    public IEnumerable<StoredUser> UsersOfTier(string? pcfCode) => Users.Where(u => SameTier(u.User.PcfCode, pcfCode));

    /// <summary>A user as the SaaS collaborator lists send them, with the number of folders given to them.</summary>
    public DiscoveryFilteredSaasCollaboratorDto ToCollaboratorDto(StoredUser user) => new()
    {
        LastName = user.User.LastName,
        FirstName = user.User.FirstName,
        Email = user.User.Email,
        PcfCode = user.User.PcfCode,
        HasValidatedAccount = user.User.PasswordSet,
        AssignedFolderCount = SaasFoldersOf(user.User.Email ?? "").Count(),
    };

    /// <summary>
    /// A user as seen from one folder: has it, has a folder of its licence (a seat on the licence), and whether
    /// this folder is the only one giving that seat (taking it away frees the seat).
    /// </summary>
    public DiscoveryCollabFolderAccessDto ToFolderAccessDto(StoredUser user, StoredSaasFolder folder)
    {
        var hasFolder = folder.ContactEmails.Contains(user.User.Email ?? "", StringComparer.OrdinalIgnoreCase);
        var licenceFolders = SaasFoldersOf(user.User.Email ?? "").Count(f => f.LicenceNumber == folder.LicenceNumber);
        return new()
        {
            ContactEmail = user.User.Email,
            HasFolderAccess = hasFolder,
            HasLicenceAccess = licenceFolders > 0,
            HasOnlyFolderAccess = hasFolder && licenceFolders == 1,
            HasValidAccount = user.User.PasswordSet,
        };
    }

    /// <summary>
    /// Gives folders to users and takes them back, all or nothing. Each folder must be one the caller may manage,
    /// each user one of the folder's tier or of the expert or reseller that manages it. Answers the status code.
    /// </summary>
    public int AssignSaasFolders(StoredUser caller, DiscoveryAssociateDissociateDto dto)
    {
        var changes = dto.RattachFolderToContactsList.SelectMany(p => p.Value.Select(e => (Folder: p.Key, Email: e, Add: true)))
            .Concat(dto.RattachContactToFoldersList.SelectMany(p => p.Value.Select(f => (Folder: f, Email: p.Key, Add: true))))
            .Concat(dto.DetachFolderFromContactsList.SelectMany(p => p.Value.Select(e => (Folder: p.Key, Email: e, Add: false))))
            .Concat(dto.DetachContactFromFoldersList.SelectMany(p => p.Value.Select(f => (Folder: f, Email: p.Key, Add: false))))
            .Select(c => (Folder: SaasFolders.FirstOrDefault(f => f.Id == c.Folder), c.Email, c.Add, User: FindUserByEmail(c.Email)))
            .ToList();
        if (changes.Count == 0 || changes.Any(c => c.Folder is null))
        {
            return StatusCodes.Status404NotFound;
        }

        if (!changes.All(c => CanManageSaasTier(caller, c.Folder!.PcfCode)))
        {
            return StatusCodes.Status403Forbidden;
        }

        if (!changes.All(c => CanManageSaasTier(c.User, c.Folder!.PcfCode)))
        {
            return StatusCodes.Status400BadRequest;
        }

        foreach (var (folder, _, add, user) in changes)
        {
            folder!.ContactEmails.RemoveAll(e => string.Equals(e, user!.User.Email, StringComparison.OrdinalIgnoreCase));
            if (add)
            {
                folder.ContactEmails.Add(user!.User.Email!);
            }
        }

        return StatusCodes.Status200OK;
    }
}
