using Privivan.Authentification.Dtos;

namespace Discovery.BusinessLogic.Services;
/// <summary>
/// Family checks on TierType so services, handlers and views can test the kind of account by name.
/// With <c>withAffiliates</c> a family also takes its attached kinds: the expert's end-user
/// customers, the reseller's internal, hub, EDS and central-company kinds.
/// </summary>
public static class TierTypeExtension
{
    public static bool IsProspect(this TierType tierType)
    {
        return tierType is TierType.Prospect;
    }

    public static bool IsClient(this TierType tierType)
    {
        return tierType is TierType.Client or TierType.FakeClient;
    }

    public static bool IsExpert(this TierType tierType, bool withAffiliates = true)
    {
        return tierType is TierType.Expert || withAffiliates && tierType is TierType.EndUserCustomer;
    }

    public static bool IsRevendeur(this TierType tierType, bool withAffiliates = true)
    {
        return tierType is TierType.Reseller
               || withAffiliates && tierType is TierType.InternalReseller or TierType.ResellerCustomer or TierType.ResellerHub
                   or TierType.Eds or TierType.EdsCustomer or TierType.CentralCompany;
    }

    public static bool IsIntegrateur(this TierType tierType)
    {
        return tierType is TierType.Integrateur;
    }

    public static bool IsRevendeurOrIsIntegrateur(this TierType tierType, bool withAffiliates = true)
    {
        return tierType.IsRevendeur(withAffiliates) || tierType.IsIntegrateur();
    }

    public static bool IsGrandCompte(this TierType tierType)
    {
        return tierType is TierType.GrandCompte;
    }

    public static bool IsGrandeDistribution(this TierType tierType)
    {
        return tierType is TierType.GrandeDistribution;
    }

    public static bool IsEducation(this TierType tierType)
    {
        return tierType is TierType.Education;
    }
}
