// Stand-in for the web API's database: a user's SaaS folders as the launcher shows them (favourites, last opening).
namespace DiscoveryServer.Store;

public partial class DataStore
{
    /// <summary>A user keeps at most this many favourite folders (as the launcher's star column).</summary>
    public const int MaxSaasFavorites = 5;

    /// <summary>The folders assigned to the user in the SaaS console: those whose contacts hold their e-mail.</summary>
    public IEnumerable<StoredSaasFolder> SaasFoldersOf(string email)
        => SaasFolders.Where(f => f.ContactEmails.Contains(email, StringComparer.OrdinalIgnoreCase));

    public bool IsSaasFavorite(string login, int folderId)
        => Data.SaasFavorites.Any(f => f.FolderId == folderId && string.Equals(f.Login, login, StringComparison.OrdinalIgnoreCase));

    public void SetSaasFavorite(string login, int folderId, bool favorite)
    {
        Data.SaasFavorites.RemoveAll(f => f.FolderId == folderId && string.Equals(f.Login, login, StringComparison.OrdinalIgnoreCase));
        if (favorite)
        {
            Data.SaasFavorites.Add(new StoredSaasFavorite { Login = login, FolderId = folderId });
        }
    }

    public DateTime? LastSaasLaunch(string email, int folderId)
        => Data.SaasLaunches.Where(l => l.FolderId == folderId && string.Equals(l.Email, email, StringComparison.OrdinalIgnoreCase))
            .Max(l => (DateTime?)l.OpenedAt);
}
