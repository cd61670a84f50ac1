namespace Discovery.Dto.Saas;

/// <summary>
/// State of the licence that holds a SaaS folder. Ok is the normal state; the lists show a
/// warning for every other value. The console pages spell some states in two ways: each extra
/// spelling is the same value as its first name.
/// </summary>
public enum DiscoverySaasLicenceStatus
{
    Ok,
    Valid = Ok,
    Default = Ok,
    EnAttente,
    ClosSaas,
    ClotSaas = ClosSaas,
    PotNotUsed,
    PotentialNotUsed = PotNotUsed,
    PotentialLicenceNotUsed = PotNotUsed,
    NotUsed,
    NeedPatch,
    NotActive,
    Cancelled,
    Active
}
