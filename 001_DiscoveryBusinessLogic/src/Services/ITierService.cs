using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Models.Tier;
using Privivan.Authentification.Dtos;
using Privivan.Common.Paginate;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Contract for the connected third-party account: its type, company name, clients and creation.
/// </summary>
public interface ITierService
{
    /// <summary>
    /// Les informations détaillées du tiers
    /// </summary>
    TierModel Tier { get; set; }

    /// <summary>
    /// Le code pcf du tiers
    /// </summary>
    string PcfCode { get; }

    /// <summary>
    /// Le nom de la société du compte tiers
    /// </summary>
    string CompanyName { get; }

    /// <summary>
    /// Le type de tiers
    /// </summary>
    TierType TierType { get; set; }

    /// <summary>
    /// SaaS category of the account, separate from TierType.
    /// </summary>
    SaasTierType SaasTierType { get; set; }

    /// <summary>
    /// Le type de compte saas : prospect / active / suspect / expire
    /// </summary>
    string SaasType { get; set; }

    /// <summary>
    /// Charge les informations du tiers connecté depuis le back
    /// </summary>
    /// <returns></returns>
    Task<bool> Load();
    
    /// <summary>
    /// Initialiser le nom de la société à partir des informations du compte tiers
    /// </summary>
    /// <returns></returns>
    Task<string> SetupCompanyName();

    /// <summary>
    /// Vérifier si le client  fourni à la méthode est de type mixte
    /// </summary>
    /// <param name="pcfCode"></param>
    /// <returns></returns>
    Task<bool> IsClientMixte(string pcfCode);
    
    /// <summary>
    /// Liste des clients de l'expert ou du revendeur en cours
    /// </summary>
    /// <returns></returns>
    Task<PaginatedResponse<ClientModel>> GetExpertClientsListPaginated(PaginateQuery paginateQuery, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Creation des tiers du demandeur et du validateur
    /// </summary>
    /// <param name="createTiers"></param>
    /// <returns></returns>
    Task<(int StatusCode, TierModel Tier)> CreateTiersAsync(CreateTiersModel createTiers);
}
