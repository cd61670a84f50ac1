namespace Discovery.Dto.Enumerations;

/// <summary>
/// User profiles (roles). The names are the role strings carried by the user's claims and by the
/// back office user records; Unknown (0) stands for no recognised profile.
/// </summary>
public enum Profile
{
    Unknown,
    Admin,
    Administrator,
    Accounting,
    Light,
    Client,
    Customer,
    Commercial,
    Comptable,
    HotLine,
    Support,
    All,
    Visitor,
    User,
    Repairer,
    Store,
    Intermediary,
    Rvd,
    Expert,
    Discovery_Administrator,
    Discovery_Accounting,
    Discovery_Sales,
    Discovery_Technical,
    Discovery_TechnicalSales
}
