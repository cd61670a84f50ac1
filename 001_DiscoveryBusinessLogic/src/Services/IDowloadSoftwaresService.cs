using Discovery.BusinessLogic.Models;
using Privivan.Common.Paginate;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Contract for the software download page: the paged list, file links, vintages and product short
/// names.
/// </summary>
public interface IDowloadSoftwaresService
{
    /// <summary>
    /// The method name keeps the misspelling used in the interface name; renaming it changes every
    /// implementation.
    /// </summary>
    Task<PaginatedResponse<SoftwareModel>> GetDowloadSoftwaresAsync(PaginateQuery query);
    /// <summary>
    /// Turns a file name into a download link, returned as a string.
    /// </summary>
    Task<string> GetDownloadLinkFileAsync(string file);

    /// <summary>
    /// Retourne la liste des millésimes
    /// </summary>
    /// <returns></returns>
    Task<ICollection<int>> getMillesims();

    /// <summary>
    /// Liste des noms courts de produit à proposer
    /// </summary>
    /// <returns></returns>
    Task<List<string>> GetShortnames();
}
