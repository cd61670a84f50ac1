namespace Discovery.BusinessLogic.Models;

/// <summary>
/// One folder of a client, with the licence that holds it.
/// </summary>
public class ClientFoldersModel
{
    public int DosId { get; set; }
    public string? DosLibelle { get; set; }
    public string? LicenceName { get; set; }
    public string? ManagementType { get; set; }
    public int NbUsersAttached { get; set; }
}
