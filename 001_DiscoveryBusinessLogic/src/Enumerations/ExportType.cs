/*
 * Export choices: Csv is 0, Pdf is 1 and All is 2.
 */
namespace Discovery.BusinessLogic.Enumerations;

public enum ExportType
{
    Csv,
    Pdf,
    All
}
