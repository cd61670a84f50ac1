/*
 * Extension predicates that classify a SaasTierType value, each testing for one enum member, plus
 * a combined check. TierService derives this value from the tier's SaaS type code, and these
 * helpers let callers test it without comparing enum members directly.
 */
namespace Discovery.BusinessLogic.Services;
public static class SaasTierTypeExtension
{
    public static bool IsExpertSaas(this SaasTierType tierType)
    {
        return tierType is SaasTierType.ExpertSaas;
    }

    public static bool IsExpiredExpertSaas(this SaasTierType tierType)
    {
        return tierType is SaasTierType.ExpertSaasExpire;
    }

    public static bool IsAutonomousSaasClient(this SaasTierType tierType)
    {
        return tierType is SaasTierType.ClientAutonome;
    }

    public static bool IsAdministratedSaasClient(this SaasTierType tierType)
    {
        return tierType is SaasTierType.ClientAdministre;
    }

    public static bool IsMixedSaasClient(this SaasTierType tierType)
    {
        return tierType is SaasTierType.ClientMixte;
    }

    public static bool IsRvdSaas(this SaasTierType tierType)
    {
        return tierType is SaasTierType.RvdSaas;
    }

    /// <summary>
    /// True for the six members tested above; NotClient and any other value give false.
    /// </summary>
    public static bool IsSaasUserConsole(this SaasTierType tierType)
    {
        return tierType.IsMixedSaasClient()
               || tierType.IsAdministratedSaasClient()
               || tierType.IsAutonomousSaasClient()
               || tierType.IsExpertSaas()
               || tierType.IsExpiredExpertSaas()
               || tierType.IsRvdSaas();
    }
}
