namespace Discovery.BusinessLogic.Services;

/// <summary>
/// Contract for deleting SaaS folders, either one at a time or in a batch; both return an integer
/// status.
/// </summary>
public interface IFolderService
{
    /// <summary>
    /// Supprime les dossiers
    /// </summary>
    /// <param name="folderIds"></param>
    Task<int> DeleteFolders(int[] folderIds);
    /// <summary>
    /// Supprime le dossier
    /// </summary>
    /// <param name="folderId"></param>
    /// <returns></returns>
    Task<int> DeleteFolder(int folderId);
}
