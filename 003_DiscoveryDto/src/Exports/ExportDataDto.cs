namespace Discovery.Dto.Exports;

/// <summary>
/// An exported file: its name (with extension) and its content.
/// </summary>
public class ExportDataDto
{
    public string? FileName { get; set; }
    public byte[]? Datas { get; set; }
}
