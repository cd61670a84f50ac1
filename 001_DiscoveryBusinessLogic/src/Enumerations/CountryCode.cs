namespace Discovery.BusinessLogic.Enumerations;

/// <summary>
/// Values are the international dialling prefixes. For example, fr is 33.
/// </summary>
public enum CountryCode
{
    fr = 33, // France
    es = 34, // Espagne
    en = 44, // Angleterre
    ma = 212, // Maroc
    ci = 225 // Cote d'ivoire
}
