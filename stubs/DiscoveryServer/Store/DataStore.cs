// Stand-in for the web API's database: one in-memory store, seeded from Data/seed.json at start.
using System.Text.Json;
using System.Text.Json.Serialization;
using Discovery.Dto.Contacts;
using Discovery.Dto.Saas;
using Privivan.Authentification.Dtos.Users;

namespace DiscoveryServer.Store;

/// <summary>
/// The server's data for the whole run. Reads and writes go under <see cref="Sync"/>; what a write
/// changes stays until the server stops. Each area adds its own part (DataStore.Area.cs) beside
/// its endpoints (Api/AreaEndpoints.cs).
/// </summary>
public partial class DataStore
{
    public static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web)
    {
        Converters = { new JsonStringEnumConverter() },
    };

    public DataStore(SeedData data)
    {
        Data = data;

        foreach (var tier in Tiers)
        {
            tier.Tier.Contacts.ForEach(c => c.PcfCode ??= tier.Tier.PcfCode);
            tier.Tier.Licences.ForEach(l => l.PcfCode ??= tier.Tier.PcfCode);
        }

        foreach (var user in Users)
        {
            FillFromContact(user.User);
        }
    }

    public object Sync { get; } = new();

    /// <summary>All the lists of the store, as seeded and then changed by the writes.</summary>
    public SeedData Data { get; }

    public List<StoredTier> Tiers => Data.Tiers;
    public List<StoredUser> Users => Data.Users;
    public List<StoredArticle> Articles => Data.Articles;

    /// <summary>Reads seed.json, then adds the lists of each seed.area.json beside it.</summary>
    public static DataStore Load(string path)
    {
        var data = Read(path);
        foreach (var areaPath in Directory.GetFiles(Path.GetDirectoryName(path)!, "seed.*.json").Order())
        {
            var area = Read(areaPath);
            foreach (var property in typeof(SeedData).GetProperties())
            {
                if (property.GetValue(area) is System.Collections.IList items && property.GetValue(data) is System.Collections.IList list)
                {
                    foreach (var item in items)
                    {
                        list.Add(item);
                    }
                }
            }
        }

        return new(data);
    }

    private static SeedData Read(string path)
        => JsonSerializer.Deserialize<SeedData>(File.ReadAllText(path), JsonOptions) ?? new SeedData();

    public StoredTier? FindTier(string? pcfCode)
        => Tiers.FirstOrDefault(t => string.Equals(t.Tier.PcfCode, pcfCode, StringComparison.OrdinalIgnoreCase));

    public StoredUser? FindUserById(string? id)
        => Users.FirstOrDefault(u => u.User.Id == id);

    public StoredUser? FindUserByEmail(string? email)
        => Users.FirstOrDefault(u => string.Equals(u.User.Email, email, StringComparison.OrdinalIgnoreCase));

    public StoredUser? FindUserByContactId(int contactId)
        => Users.FirstOrDefault(u => u.User.ContactId == contactId);

    public DiscoveryContactDto? FindContact(int contactId)
        => Tiers.SelectMany(t => t.Tier.Contacts).FirstOrDefault(c => c.ContactId == contactId);

    /// <summary>The signed-in user that the bearer token names (its "sub").</summary>
    public StoredUser? CurrentUser(HttpContext context)
        => FindUserById(context.User.FindFirst("sub")?.Value);

    /// <summary>The user as the web API sends it, a copy that leaves the store untouched.</summary>
    public static UserDto ToDto(StoredUser user) => Copy(user.User);

    /// <summary>The tier as the web API sends it, a copy that leaves the store untouched.</summary>
    public static DiscoveryTiersDto ToDto(StoredTier tier) => Copy(tier.Tier);

    /// <summary>Deep copy through JSON, so that what is sent can't change the store.</summary>
    public static T Copy<T>(T value)
        => JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(value, JsonOptions), JsonOptions)!;

    private void FillFromContact(UserDto user)
    {
        if (user.ContactId is not { } contactId || FindContact(contactId) is not { } contact)
        {
            return;
        }

        user.PcfCode ??= contact.PcfCode;
        user.Civility ??= contact.Civilite;
        user.FirstName ??= contact.Prenom;
        user.LastName ??= contact.Nom;
        user.Email ??= contact.Email;
        user.ProfessionalPhoneNumber ??= contact.TelB;
        user.CellPhoneNumber ??= contact.TelM;
    }
}
