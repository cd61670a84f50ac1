using Discovery.BusinessLogic.Models;
using Discovery.Dto.TrialVersions;
using Privivan.Common.Paginate;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Contract for trial versions: online ones that can be listed, created and deleted, and the SaaS
/// and desktop demo articles.
/// </summary>
public interface ITrialVersionsService
{
    /// <summary>
    /// Paged listing of the online trial versions of an account.
    /// </summary>
    Task<PaginatedResponse<TrialVersionsOnLineModel>> GetTrialVersionsOnLineAsync(string pcfCode, PaginateQuery query);

    /// <summary>
    /// Supprimer une version sur internet
    /// </summary>
    /// <param name="model"></param>
    /// <param name="email"></param>
    /// <param name="pcfCode"></param>
    /// <returns></returns>
    Task<bool> DeleteTrialVersionsOnLineAsync(TrialVersionsOnLineModel model, string email, string pcfCode);

    /// <summary>
    /// Supprimer plusieurs versions sur internet
    /// </summary>
    /// <param name="models"></param>
    /// <param name="email"></param>
    /// <param name="pcfCode"></param>
    /// <returns></returns>
    Task<bool> DeleteTrialVersionsOnLineAsync(IEnumerable<TrialVersionsOnLineModel> models, string email, string pcfCode);

    /// <summary>
    /// Créer une demande de version sur internet
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    Task<bool> CreateTrialVersionsOnLineAsync(TrialVersionsOnLineCreateModel model);

    /// <summary>
    /// Récupérer la liste des versions internet saas
    /// </summary>
    /// <returns></returns>
    Task<IEnumerable<SaasDemoArticleDto>> GetSaasDemoArticleAsync(string countryCode = null);

    /// <summary>
    /// Récupérer la liste des versions internet saas en fonction des logiciels achetés
    /// </summary>
    /// <param name="pcfCode"></param>
    /// <param name="fromRetailer"></param>
    /// <returns></returns>
    Task<IEnumerable<SaasDemoArticleAvailableDto>> GetAvailableSaasDemoArticleAsync(string pcfCode, bool fromRetailer = false, string countryCode = null);

    /// <summary>
    /// Récupérer la liste des versions internet
    /// </summary>
    /// <returns></returns>
    Task<IEnumerable<DesktopDemoAvailableArticleDto>> GetDesktopDemoArticleAsync();

    /// <summary>
    /// Récupérer la liste des versions internet en fonction des logiciels achetés
    /// </summary>
    /// <param name="pcfCode"></param>
    /// <returns></returns>
    Task<IEnumerable<DesktopDemoAvailableArticleDto>> GetAvailableDesktopDemoArticleAsync(string pcfCode);
}
