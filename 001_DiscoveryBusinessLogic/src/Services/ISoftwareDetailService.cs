using Discovery.BusinessLogic.Models;
using Privivan.Common.Paginate;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Contract for the software detail page: maintenance history, components, download link and
/// Digicompta figures.
/// </summary>
public interface ISoftwareDetailService
{
    /// <summary>
    /// Retourne l'historique de maintenance paginé d'un logiciel
    /// </summary>
    /// <param name="pcfCode"></param>
    /// <param name="licence"></param>
    /// <param name="stationCount"></param>
    /// <param name="ficheTechniqueMaitreId"></param>
    /// <param name="paginateQuery"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<PaginatedResponse<SoftwareSetupModel>> GetSoftwareSetupsAsync(string pcfCode, int licence, int stationCount, int ficheTechniqueMaitreId, PaginateQuery paginateQuery, CancellationToken cancellationToken);

    /// <summary>
    /// Retourne la liste de composants paginé d'un logiciel
    /// </summary>
    /// <param name="pcfCode"></param>
    /// <param name="licence"></param>
    /// <param name="paginateQuery"></param> 
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<PaginatedResponse<SoftwareComponentModel>> GetComponentsAsync(string pcfCode, int licence, PaginateQuery paginateQuery, CancellationToken cancellationToken);

    /// <summary>
    /// Générer le lien permettant de télécharger un logiciel
    /// </summary>
    /// <param name="lastInstalledFicheTechniqueMaitreId">Dernière version installée du logiciel. Peut retourner null</param>
    /// <param name="lastAvailableFicheTechniqueMaitreId">Dernière version à télécharger</param>
    /// <param name="licenceId">Licence du logiciel</param>
    /// <returns></returns>
    Task<SoftwareDownloadModel> GetDownloadAsync(int lastInstalledFicheTechniqueMaitreId, int lastAvailableFicheTechniqueMaitreId, int licenceId);

    /// <summary>
    /// Récuperation des infos Diigicompta
    /// </summary>
    /// <returns></returns>
    Task<Tuple<int, int>> GetDigicomptaInfos(int licenceId);
}
