// Replaces FormationCode of the maker's SubscriptionsDtos contract library.
namespace SubscriptionsDtos;

/// <summary>Codes of the <see cref="SubscriptionCategory.Formation"/> subscriptions that the portal names.</summary>
public enum FormationCode
{
    RegistrePaiementElectronique
}
