using Microsoft.AspNetCore.Components.Forms;

namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Contract for uploading browser files as one group.
/// </summary>
public interface IUploadeFileService
{
    /// <summary>
    /// Envoi sur le back.
    /// </summary>
    /// <param name="files">fichiers que l'on cache avec leur tache de suivi d'envoi</param>
    /// <param name="groupKey">généré avant la boucle d'envoi des fichier pour grouper les fichier que l'on cache</param>
    /// <returns></returns>
    Task<int> Upload(Dictionary<string, (IBrowserFile file, Downloader dlg)> files, string groupKey);
}
