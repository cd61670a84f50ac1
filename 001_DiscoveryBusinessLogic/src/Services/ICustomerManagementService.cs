using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Models.CustomerManagement;
using Privivan.Common.Paginate;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Contract for the customer-management pages: listing, export, download bans, detaching customers,
/// trial versions and contact requests.
/// </summary>
public interface ICustomerManagementService
{
    /// <summary>
    /// Retourne les infos telles que la société, le ca, les revendeurs, etc. des clients pour la page "gestion clients" avec pagination.
    /// </summary>
    /// <param name="take"></param>
    /// <param name="skip"></param>
    /// <param name="sortedColumn"></param>
    /// <param name="fields"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<PaginatedResponse<CustomerManagementModel>> GetAsync(int skip, int take,
        SortParameter sortedColumn, List<Field> fields, CancellationToken cancellationToken);

    /// <summary>
    /// Retourne les infos des licences d'un client
    /// </summary>
    /// <returns></returns>
    Task<CustomerManagementQuickAccessCardModel> GetQuickAccessCardAsync();

    /// <summary>
    /// Exporte le csv des clients pour la page "gestion clients" selon les filtres en cours
    /// </summary>
    /// <param name="pcfCodes">optionnel, pour filtrer par pcfcode à exporter</param>
    /// <returns></returns>
    Task<byte[]> ExportCustomersAsync(List<string> pcfCodes = null);

    /// <summary>
    /// Retourne la liste des types de contrats des clients
    /// </summary>
    /// <returns></returns>
    Task<IEnumerable<ContractTypeModel>> GetContractTypeListAsync();

    /// <summary>
    /// Retourne la liste des niveaux fonctionnels d'une licence d'un client
    /// </summary>
    /// <returns></returns>
    Task<IEnumerable<FunctionalLevelModel>> GetFunctionalLevelListAsync();

    /// <summary>
    /// Interdit les téléchargements logiciels à un client
    /// </summary>
    /// <param name="licenceProhibitions"></param>
    /// <returns></returns>
    Task<int> AddSoftwareDownloadProhibition(List<int> licenceProhibitions);

    /// <summary>
    /// Déttache un client
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    Task<bool> DetachCustomersAsync(DetachCustomerModel model);

    /// <summary>
    /// Envoi le lien de téléchargement de la dernière version au client
    /// </summary>
    /// <param name="sendDownloadLinkData"></param>
    /// <returns></returns>
    Task<bool> SendDownloadLinkToCustomer(CustomerManagementSendDownloadLinkModel sendDownloadLinkData);

    /// <summary>
    /// Autorise les téléchargements logiciels à un client
    /// </summary>
    /// <param name="licenceProhibitions"></param>
    /// <returns></returns>
    Task<int> RemoveSoftwareDownloadProhibition(List<int> licenceProhibitions);

    /// <summary>
    /// Retourne les infos détaillées d'un client pour la page de détail d'un client
    /// </summary>
    /// <param name="customerPcfCode"></param>
    /// <returns></returns>
    Task<CustomerManagementDetailInformationsModel> GetCustomerInformations(string customerPcfCode);

    /// <summary>
    /// Retourne les infos d'un client qu'il soit avec ou sans logiciel PRIVIVAN pour la table filtre de la page de gestion clients
    /// </summary>
    /// <param name="customerPcfCode"></param>
    /// <returns></returns>
    Task<CustomerWithSoftwareLicenseInformationsModel> GetCustomerWithSoftwareLicenseInformations(string customerPcfCode);

    /// <summary>
    /// Envoye une demande de modification du contact du compte
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    Task<bool> ContactUpdateRequest(ContactUpdateModel model);

    /// <summary>
    /// recupere les trial versions et les demo saas
    /// </summary>
    /// <param name="IsProspect">demander en mode prospect</param>
    /// <param name="customerPcfCode"></param>
    /// <param name="isSaas"></param>
    /// <param name="paginateQuery"></param>
    /// <returns></returns>
    Task<PaginatedResponse<CustomerManagementDetailTrialVersionModel>>
        GetTrialVersionsAsync(bool IsProspect, string customerPcfCode, bool isSaas, PaginateQuery paginateQuery);

    /// <summary>
    /// Envoi une requete de modification/creation d'une fiche client
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    Task<bool> SaveTrialVersionAsync(CustomerManagementDetailCreateTrialVersionModel model);

    /// <summary>
    /// Notifie le fait d'avoir cliqué sur email.
    /// Le comportement est différent en fonction de l'utilisateur connecté : Prospect ou non.
    /// </summary>
    /// <param name="demoHash"></param>
    /// <returns></returns>
    Task<bool> NotifyCustomerEmailClickedAsync(string demoHash);

    /// <summary>
    /// Récupérer la liste des emails et les noms des boutiques personnalisées.
    /// </summary>
    /// <returns></returns>
    Task<List<Tuple<string, string>>> GetCustomerEmailAndCompanyNamesAsync();
}
