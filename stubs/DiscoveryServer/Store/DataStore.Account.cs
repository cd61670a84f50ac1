// Stand-in for the web API's database: the account part of the store (users' own changes, addresses, countries, subscriptions).
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.Dto.Address;
using SubscriptionsDtos;

namespace DiscoveryServer.Store;

public partial class DataStore
{
    public static bool IsAdmin(StoredUser user) => new UserModel { AllProfiles = user.User.Roles.ToList() }.IsAdmin;

    public static bool IsAccounting(StoredUser user) => new UserModel { AllProfiles = user.User.Roles.ToList() }.IsAccounting;

    public static bool SameTier(string? a, string? b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Per caller, the user whose current password the caller last proved (the security forms check
    /// it before they save): the e-mail and mobile phone changes act on that user, once.
    /// </summary>
    private readonly Dictionary<string, string> _provenPasswords = new();

    public void ProvePassword(StoredUser caller, StoredUser user) => _provenPasswords[caller.User.Id!] = user.User.Id!;

    public StoredUser ProvenUserOf(StoredUser caller)
        => _provenPasswords.Remove(caller.User.Id!, out var id) && FindUserById(id) is { } user ? user : caller;

    /// <summary>Copies the user's identity and phones to the tier's contact, so that both tell the same.</summary>
    public void SyncContact(StoredUser user)
    {
        if (user.User.ContactId is not { } contactId || FindContact(contactId) is not { } contact)
        {
            return;
        }

        contact.Civilite = user.User.Civility;
        contact.Prenom = user.User.FirstName;
        contact.Nom = user.User.LastName;
        contact.Email = user.User.Email;
        contact.TelB = user.User.ProfessionalPhoneNumber;
        contact.TelM = user.User.CellPhoneNumber;
    }

    public IEnumerable<AddressModel> AddressesOf(string? pcfCode) => Data.Addresses.Where(a => SameTier(a.PcfCode, pcfCode));

    public AddressModel? FindAddress(string? pcfCode, string? adrType) => AddressesOf(pcfCode).FirstOrDefault(a => a.AdrType == adrType);

    /// <summary>The places of the address search whose text holds the searched words ("saint etienne" finds "Saint-Étienne").</summary>
    public IEnumerable<Feature> SearchPlaces(string type, string q, string? postcode, string? city)
    {
        var places = Data.Places.Where(p => (string.IsNullOrEmpty(postcode) || p.Postcode == postcode)
                                            && (string.IsNullOrEmpty(city) || Normalize(p.City) == Normalize(city)));
        switch (type)
        {
            case "municipality":
                return places.Where(p => Normalize(p.City).Contains(Normalize(q)) || p.Postcode == q.Trim())
                    .DistinctBy(p => (p.Postcode, p.City))
                    .Select(p => new Feature { Properties = new FeatureProperties { Name = p.City, Postcode = p.Postcode, City = p.City } });
            case "housenumber":
                // BAN-like: a number typed before a known street is taken as one of its numbers.
                var number = new string(q.TrimStart().TakeWhile(char.IsDigit).ToArray());
                var street = q.TrimStart()[number.Length..].Trim(' ', ',');
                return places.Where(p => street.Length > 0 && Normalize(p.Street).Contains(Normalize(street)))
                    .DistinctBy(p => (p.Street, p.Postcode))
                    .Select(p => new Feature { Properties = new FeatureProperties { Name = $"{number} {p.Street}", Housenumber = number, Street = p.Street, Postcode = p.Postcode, City = p.City } });
            default:
                return places.Where(p => Normalize(p.Street).Contains(Normalize(q)))
                    .DistinctBy(p => (p.Street, p.Postcode))
                    .Select(p => new Feature { Properties = new FeatureProperties { Name = p.Street, Street = p.Street, Postcode = p.Postcode, City = p.City } });
        }
    }

    private static string Normalize(string? value)
        => StringHelper.RemoveDiacritics(value ?? "").Replace('-', ' ').Replace('\'', ' ').Trim().ToLowerInvariant();

    /// <summary>The subscriptions of a contact: the catalog with the contact's saved choices, less the excluded ones.</summary>
    public IEnumerable<SubscriptionDto> SubscriptionsOf(int contactId, ICollection<string> excludedIds)
        => Data.SubscriptionCatalog
            .Where(s => !excludedIds.Contains($"{s.Category}_{s.Code}"))
            .Select(s => new SubscriptionDto
            {
                Category = s.Category,
                Code = s.Code,
                Label = s.Label,
                IsSubscribed = FindSubscription(contactId, s.Category, s.Code)?.IsSubscribed ?? s.IsSubscribed,
            });

    public SubscriptionSaveDto? FindSubscription(int contactId, SubscriptionCategory category, string? code)
        => Data.Subscriptions.FirstOrDefault(s => s.ContactId == contactId && s.Category == category && s.Code == code);
}
