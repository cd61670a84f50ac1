/*
 * Declares the folder operations of the SaaS console: paginated listings of all folders, by PCF
 * code, by contact, or by expert or licence access, plus favourites, limit and duplicate checks,
 * creation, details and deletion by id. Only the paginated listings and OpenSoftAsync take a
 * cancellation token.
 */
using System.Net;
using Discovery.BusinessLogic.Models;
using Discovery.Dto;
using Discovery.Dto.Saas;
using Privivan.Common.Paginate;

namespace Discovery.BusinessLogic.Services.Saas;

/// <summary>
/// SaaS folders (dossiers): listing, opening, favourites, creation and deletion.
/// </summary>
public interface ISaasFolderService
{
    Task<PaginatedResponse<SaasFolderModel>> Get(PaginateQuery paginateQuery, CancellationToken cancellationToken = default);

    /// <summary>
    /// Gives back the HTTP status itself rather than a bool, so callers decide what each status
    /// means.
    /// </summary>
    Task<HttpStatusCode> OpenSoftAsync(SaasFolderModel model, CancellationToken cancellationToken = default);

    Task<bool> CreateFavoriteFolder(SaasFolderModel folder);

    Task<bool> DeleteFavoriteFolder(SaasFolderModel folder);

    Task<PaginatedResponse<SaasFolderModel>> GetFoldersByPcfCode(PaginateQuery paginateQuery, CancellationToken cancellationToken = default);

    /// <summary>
    /// Both pre-checks answer with a bool, one from a PCF code and a licence number, the other from
    /// a filtered dossier DTO.
    /// </summary>
    Task<bool> IsMaximumNumberFolderReached(string pcfCode, int licNumber);

    Task<bool> DoesFolderAlreadyExist(DiscoveryFilteredSaasDossierDto folder);

    Task<int> DeleteFolders(int[] folderIds);

    Task<int> CreateFolder(CreateFolderModel folder, string clientPcfCode, string artCode);

    Task<FolderDetailsModel> GetFolderDetailsById(int folderId, bool isClientMixte);

    Task<IEnumerable<int>> GetProcessingDeleteFolderIds();

    Task<PaginatedResponse<SaasFolderModel>> ExpertAccessibleFolders(string pcfCode, string emailHangFireTask, PaginateQuery paginateQuery, CancellationToken cancellationToken = default);

    Task<PaginatedResponse<SaasFolderModel>> GetFoldersByContact(string contactEmail, bool isOwnFolder, PaginateQuery paginateQuery, CancellationToken cancellationToken = default);

    Task<PaginatedResponse<SaasFolderModel>> RvdAccessibleFoldersByLicence(int licence, string emailHangFireTask, PaginateQuery paginateQuery, CancellationToken cancellationToken = default);

    Task<IEnumerable<DiscoverySaasFolderAssignDto>> GetFoldersByLicenceNumberAssociateToCollabByEmail(string licNumber, string email);
}
