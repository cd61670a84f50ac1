/*
 * Declares the collaborator and client operations of the SaaS console: paginated collaborator and
 * client lists, access lists per folder, client and collaborator details, detaching contacts from
 * folders and ending a user's Citrix session by e-mail. Tier is settable, so whichever caller sets
 * it changes what every other reader of the same instance sees.
 */
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Models.ConsoleSaas.CollabDetails;
using Discovery.Dto;
using Discovery.Dto.Saas;
using Discovery.Dto.Www;
using Privivan.Common.Paginate;

namespace Discovery.BusinessLogic.Services.Saas;

/// <summary>
/// SaaS users (collaborators) of the connected account and of its clients.
/// </summary>
public interface ISaasUserService
{
    /// <summary>
    /// The connected account's tier, shared with IUserService.
    /// </summary>
    TierModel? Tier { get; set; }

    Task<PaginatedResponse<SaasCollaboratorModel>> GetSaasCollaboratorModelByPcfCode(string pcfCode, PaginateQuery paginateQuery, CancellationToken cancellationToken = default);

    Task<PaginatedResponse<SaasCollaboratorModel>> GetCollabsAttachedTofolderById(int folderId, bool isFolderTiersContact, PaginateQuery paginateQuery, string? email, CancellationToken cancellationToken = default);

    /// <summary>
    /// clientPcfCode defaults to an empty string here but to null in
    /// GetExpertAccessCollabsByFolder, so an omitted code reaches the two implementations as
    /// different values.
    /// </summary>
    Task<IEnumerable<DiscoveryCollabFolderAccessDto>> GetAccessCollabsByFolder(int folderId, string clientPcfCode = "");

    Task<IEnumerable<DiscoveryCollabFolderAccessDto>> GetExpertAccessCollabsByFolder(int folderId, string pcfCode, string? clientPcfCode = null);

    /// <summary>
    /// licNumero is nullable yet defaults to 0, so leaving it out passes 0, not null.
    /// </summary>
    Task<ClientModel> GetClientDetails(string pcfCode, string type, int? licNumero = 0);

    Task<int> DetachFoldersContactsByPcfCodes(int[] ids, IEnumerable<string> pcfCodes);

    Task<IEnumerable<DiscoverySaasCollabAccessDto>> GetSaasCollabList();

    Task<int> GetSaasCollabMaxNumbers();

    Task<bool> AddRemovePreContactFromSaasCollab(DiscoveryAddRemoveSaasCollabContactsDto contacts);

    Task<PaginatedResponse<ClientModel>> GetRvdClientsListPaginated(PaginateQuery paginateQuery, CancellationToken cancellationToken = default);

    Task<int> KillUserCitrixSession(string email);

    Task<IEnumerable<DiscoveryWwwTiersDto>> GetExpertClientsListAsync();

    Task<CollabDetailsModel> GetCollabDetailsModelByEmail(string email);
}
