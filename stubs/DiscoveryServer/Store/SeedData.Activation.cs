// Stand-in for the web API's data: the licences that the activation wizard and the code of the day look up, and the code-of-the-day reasons.
using Discovery.Dto.Licences;
using Discovery.Dto.TechnicalSupport;

namespace DiscoveryServer.Store;

public partial class SeedData
{
    public List<StoredActivationLicence> ActivationLicences { get; set; } = new();
    public List<StoredCodeOfTheDayReason> CodeOfTheDayReasons { get; set; } = new();
}

/// <summary>
/// A licence as the technical support finds it: its tier, the reseller that sold it, its web key
/// (the purchase reference asked with the number) and the product details of the code of the day.
/// </summary>
public class StoredActivationLicence
{
    public string PcfCode { get; set; } = "";
    public string? PcfRvd { get; set; }
    public string WebKey { get; set; } = "";
    public string? ArtProduct { get; set; }
    public string? FunctionalLevelCode { get; set; }
    public int? MajorVersion { get; set; }
    public DiscoveryLicenceCompletionDto Licence { get; set; } = new();
}

/// <summary>A reason offered for a product's code of the day.</summary>
public class StoredCodeOfTheDayReason
{
    public string ArtProduct { get; set; } = "";
    public CodeOfTheDayActionDto Reason { get; set; } = new();
}
