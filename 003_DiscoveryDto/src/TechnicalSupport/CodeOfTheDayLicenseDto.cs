namespace Discovery.Dto.TechnicalSupport;

/// <summary>
/// A licence found by the code-of-the-day search, with the product data the reasons and the code
/// depend on.
/// </summary>
public class CodeOfTheDayLicenseDto
{
    public int LicenseNumber { get; set; }
    public string? ApplicationName { get; set; }
    public string? CompanyName { get; set; }
    public string? PcfCode { get; set; }

    /// <summary>
    /// PCF code of the licence's reseller.
    /// </summary>
    public string? PcfRvd { get; set; }
    public string? ArtCode { get; set; }
    public string? ArtProduct { get; set; }

    /// <summary>
    /// Functional level of the licence; level "A" gets no code of the day.
    /// </summary>
    public string? FunctionalLevelCode { get; set; }
    public int? MajorVersion { get; set; }
}
