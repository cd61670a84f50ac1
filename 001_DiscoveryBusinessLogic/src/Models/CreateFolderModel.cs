using Discovery.BusinessLogic.Attributes;

namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A SaaS folder to create: its name and the number of the licence that will hold it.
/// </summary>
public class CreateFolderModel
{
    private const string ClientResourceQualifiedName = "Components.ConsoleSaas.CreateFolder.CreateFolder";

    [LocalizedRequired("FieldFolderNameMandatory", ClientResourceQualifiedName)]
    public string? FolderName { get; set; }

    /// <summary>
    /// Licence number as text; it must parse as a whole number.
    /// </summary>
    [LocalizedRequired("FieldLicenceNumberMandatory", ClientResourceQualifiedName)]
    public string? LicenceNumber { get; set; }
}
