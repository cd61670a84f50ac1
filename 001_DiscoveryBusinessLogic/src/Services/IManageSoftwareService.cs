using Discovery.BusinessLogic.Models;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Contract for a software-management request. The tuple holds an error code (0 on success), a
/// string and an optional flag.
/// </summary>
public interface IManageSoftwareService
{
    /// <summary>
    /// Traitement de la demande de gestion de logiciel. Retourne le code d'erreur. <br />
    /// Retourne 0 si tout va bien <br />
    /// </summary>
    /// <param name="manageSoftwareModel">
    /// Les données à envoyer.
    /// </param>
    /// <returns></returns>
    Task<(int status, string content, bool? taskCreated)> ManageSoftwareRequest(ManageSoftwareModel manageSoftwareModel);
}
