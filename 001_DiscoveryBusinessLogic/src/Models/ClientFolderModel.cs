namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A folder of a client in the SaaS console. No caller reads its fields yet, so it carries none;
/// ClientFoldersModel holds the fields of a client's folder row.
/// </summary>
public class ClientFolderModel
{
}
