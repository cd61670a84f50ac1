// Replaces TierType of the maker's Privivan.Authentification.Dtos contract library.
namespace Privivan.Authentification.Dtos;

/// <summary>
/// Kind of account (tier) the signed-in user belongs to. Values are fixed so that the number
/// sent to the API ((int)TierType) and the name carried by the "tierType" claim stay stable.
/// </summary>
public enum TierType
{
    /// <summary>No known kind; left out of the "every tier type" lists.</summary>
    None = 0,

    Prospect = 1,
    /// <summary>Same value as <see cref="Prospect"/>.</summary>
    PROSPECT = Prospect,

    Client = 2,
    /// <summary>Same value as <see cref="Client"/>.</summary>
    CUSTOMER = Client,
    FakeClient = 3,

    Expert = 4,
    EndUserCustomer = 5,

    Reseller = 6,
    InternalReseller = 7,
    ResellerCustomer = 8,
    ResellerHub = 9,
    Eds = 10,
    EdsCustomer = 11,
    CentralCompany = 12,
    Integrateur = 13,

    GrandCompte = 14,
    GrandeDistribution = 15,
    Education = 16,

    PREMIUM = 17,
    GOLD = 18
}
