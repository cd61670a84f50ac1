namespace Discovery.BusinessLogic.Models;

/// <summary>
/// A product of the range at a given level, e.g. "Comptabilité", level 30 ("PRO").
/// </summary>
public class ProductModel
{
    public string? Name { get; set; }
    public ProductShortName MiniShortName { get; set; }
    public int ApplicationLevel { get; set; }
    public string? StringApplicationLevel { get; set; }
    public Version? Version { get; set; }
}
