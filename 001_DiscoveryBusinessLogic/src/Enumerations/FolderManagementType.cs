/*
 * Fixed set of folder management codes that are compared with raw strings. Only the
 * string-on-the-left == and != operators exist, so write comparisons as value ==
 * FolderManagementType.Client.
 */
namespace Discovery.BusinessLogic.Enumerations;

public class FolderManagementType
{
    public string Value { get; private set; }

    private FolderManagementType(string value)
    {
        Value = value;
    }

    public static bool operator ==(string valueResearched, FolderManagementType folderManagementValue)
    {
        return folderManagementValue.Value == valueResearched;
    }

    public static bool operator !=(string valueResearched, FolderManagementType folderManagementValue)
    {
        return !(valueResearched == folderManagementValue);
    }

    public static FolderManagementType Prescripteur = new("P");
    public static FolderManagementType Client = new("N");
    public static FolderManagementType Mixte = new("M");
    /// <summary>
    /// Tous holds an empty string, so it matches "" but not null.
    /// </summary>
    public static FolderManagementType Tous = new(string.Empty);
}
