namespace Discovery.BusinessLogic.Models.Tier;

/// <summary>
/// A tier to create, e.g. PcfType "C", PcfOrigine "ACT", PcfPartOuSoc "SOC".
/// </summary>
public class CreateTiersModel
{
    public string? PcfCreator { get; set; }
    public string? PcfOrigine { get; set; }
    public string? PcfPartOuSoc { get; set; }

    /// <summary>
    /// Company name.
    /// </summary>
    public string? PcfRs { get; set; }

    public string? PcfType { get; set; }
}
