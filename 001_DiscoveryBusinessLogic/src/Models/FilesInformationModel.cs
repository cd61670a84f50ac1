namespace Discovery.BusinessLogic.Models;

/// <summary>
/// What the activation progress window shows: the customer reference and the licence name.
/// </summary>
public class FilesInformationModel
{
    public string? CustomerReference { get; set; }
    public string? LicenceName { get; set; }
}
