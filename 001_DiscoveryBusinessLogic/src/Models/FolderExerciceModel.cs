namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A financial year of a folder. No caller reads its fields yet, so it carries none.
/// </summary>
public class FolderExerciceModel
{
}
