namespace Discovery.Dto.Exports;

/// <summary>
/// File format of an export. All means both CSV and PDF.
/// </summary>
public enum ExportType
{
    Csv,
    Pdf,
    All
}
